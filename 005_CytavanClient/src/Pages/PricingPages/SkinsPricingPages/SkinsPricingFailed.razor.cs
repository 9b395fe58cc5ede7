/*
 * Renders the authorized page at /pricing/skins/failed, shown after a skin payment fails. Every
 * parameter update rebuilds the breadcrumb list from localized strings. The render tree is written
 * by hand and nests through RenderFragment delegates: a page title, logo, breadcrumbs and a paper,
 * whose content is a centred stack holding an animation, a localized header and message, and a row
 * of buttons. The buttons link to a new support ticket and to the skin tab of the application
 * settings.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Route("/pricing/skins/failed")]
[Authorize]
public class SkinsPricingFailed : ComponentBase
{
    /// <summary>
    /// This string is added as an attribute name with no value, and also inside the animation
    /// markup, so that scoped CSS selectors match these elements.
    /// </summary>
    private const string CssScope = "b-doizdm9dbz";

    [Inject] private IStringLocalizer _localizer { get; init; }
    
    /// <summary>
    /// Each item is paired with a flag; only the last breadcrumb carries true.
    /// </summary>
    private List<(BreadcrumbItem, bool)> _breadcrumbs { get; set; } = new();
    
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The list is replaced on every call, not appended to, so it always holds exactly four
        // entries. Each item is created with a null href and disabled set to true, so none of them
        // is a link.
        _breadcrumbs = new List<(BreadcrumbItem, bool)>
        {
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, true), true)
        };
    }

    /// <summary>
    /// The sequence numbers are fixed literals so Blazor can match frames between renders. Each
    /// RenderFragment below starts its own numbering at 0, because it writes to a separate builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        // The two localized labels are joined as "pricing label - app label".
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pricing-failed-wrapper");
        // This is the CSS scope attribute, added as a bare attribute (true).
        builder.AddAttribute(4, CssScope);

        builder.OpenComponent<MudImage>(5);
        builder.AddComponentParameter(6, "Width", (int?)60);
        builder.AddComponentParameter(7, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
        builder.CloseComponent();

        builder.OpenComponent<CytavanBreadcrumbs>(8);
        builder.AddComponentParameter(9, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(10, "Breadcrumbs", _breadcrumbs);
        builder.AddComponentParameter(11, "IsClient", true);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(12);
        builder.AddComponentParameter(13, "Class", "pricing-paper-wrapper rounded-lg");
        // The method group is cast to RenderFragment so MudPaper receives it as its child content
        // and invokes it when it renders.
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Row false gives a vertical stack with zero spacing, centred on both axes.
    /// </summary>
    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", false);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddComponentParameter(3, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(4, "Justify", (Justify?)Justify.Center);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderFailureMessage);
        builder.CloseComponent();
    }

    private void RenderFailureMessage(RenderTreeBuilder builder)
    {
        // Raw markup is inserted for the animation web component; CssScope is interpolated as a
        // bare attribute so the scoped styles also reach this tag.
        builder.AddMarkupContent(0, $"<dotlottie-player src=\"/animations/pricing/failed-animation.json\" background=\"Transparent\" speed=\"1\" class=\"failed-animation\" direction=\"1\" mode=\"normal\" autoplay {CssScope}></dotlottie-player>");

        builder.OpenComponent<CytavanPlainText>(1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Typo", Typo.body1);
        // The nested lambda builds a bold header through its own builder, with numbering
        // restarting at 0.
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenElement(0, "b");
            header.AddAttribute(1, CssScope);
            // The cast turns the LocalizedString into a string before it is added as text content.
            header.AddContent(2, (string)_localizer["pricing_failed_processing_header"]);
            header.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(5);
        builder.AddComponentParameter(6, "Class", "pricing-failed-text");
        builder.AddComponentParameter(7, "Typo", Typo.inherit);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(0, (string)_localizer["payment_failed_txt"]);
        }));
        builder.CloseComponent();

        // Row true lays out the two buttons side by side.
        builder.OpenComponent<MudStack>(9);
        builder.AddComponentParameter(10, "Row", true);
        builder.AddComponentParameter(11, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(12, "Justify", (Justify?)Justify.Center);
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderButtons);
        builder.CloseComponent();
    }

    private void RenderButtons(RenderTreeBuilder builder)
    {
        // This is the outlined secondary button, which links to the new-ticket support page.
        builder.OpenComponent<CytavanButton>(0);
        builder.AddComponentParameter(1, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Class", "mt-7");
        builder.AddComponentParameter(4, "FullWidth", true);
        builder.AddComponentParameter(5, "Text", (string)_localizer["open_ticket_button_txt"]);
        builder.AddComponentParameter(6, "Href", "/support/new-ticket");
        builder.CloseComponent();

        // This is the filled primary button, which goes to the settings URL that ClientConstants
        // builds for the "skin-tab" key with a null second argument.
        builder.OpenComponent<CytavanButton>(7);
        builder.AddComponentParameter(8, "Text", (string)_localizer["shop_payment_failed_btn"]);
        builder.AddComponentParameter(9, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(10, "FullWidth", true);
        builder.AddComponentParameter(11, "Color", Color.Primary);
        builder.AddComponentParameter(12, "Variant", Variant.Filled);
        builder.AddComponentParameter(13, "Class", "mt-7");
        builder.AddComponentParameter(14, "Href", ClientConstants.GetApplicationSettingsUrl("skin-tab", null));
        builder.CloseComponent();
    }
}
