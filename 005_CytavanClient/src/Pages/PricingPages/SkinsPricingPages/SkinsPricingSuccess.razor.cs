/*
 * Renders the confirmation page an authenticated user sees after buying a skin, built directly
 * with a RenderTreeBuilder instead of Razor markup. The localized breadcrumbs are rebuilt each
 * time parameters are set. After the first render, the authentication state provider is asked to
 * update the current user. The tree nests a paper around a centered stack, and the stack holds an
 * animation, a bold title, a body text and a button linking to the skins tab of the application
 * settings.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Authorize]
[Route("/pricing/skins/success")]
public class SkinsPricingSuccess : ComponentBase
{
    #region Values

    /// <summary>
    /// Added by hand so that scoped CSS selectors carrying this attribute match these elements. The
    /// same literal is also written inside the raw markup in RenderStackContent, so both places
    /// must change together.
    /// </summary>
    private const string ScopeAttribute = "b-frqthsycrs";

    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; } = null!;
    /// <summary>
    /// Each entry pairs a breadcrumb with the flag passed to CytavanBreadcrumbs as IsPill; only the
    /// last entry sets it to true.
    /// </summary>
    private List<(BreadcrumbItem Item, bool IsPill)> _breadcrumbs { get; set; } = [];

    #endregion

    #region Lifecycle

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Recomputed from the localizer on every parameter set. Every item is created with a null
        // href and disabled set to true, so no breadcrumb acts as a link.
        _breadcrumbs =
        [
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, true), true)
        ];
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Limits the user update to one call per component instance; without the guard, every
        // re-render would repeat it.
        if (!firstRender) return;

        // What the null argument means is decided by the provider.
        await _authenticationStateProvider.UpdateCurrentUser(null);
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each render method and lambda starts its own sequence numbering at 0. The numbers must
        // stay fixed literals so the diff can match frames across renders.
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pricing-success-wrapper");
        // Passing only a name adds a true-valued boolean attribute, which renders as a bare
        // attribute.
        builder.AddAttribute(4, ScopeAttribute);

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
        // RenderPaperContent runs when MudPaper renders its child content, using its own builder
        // and sequence range.
        builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", false);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddComponentParameter(3, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(4, "Justify", (Justify?)Justify.Center);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderStackContent);
        builder.CloseComponent();
    }

    private void RenderStackContent(RenderTreeBuilder builder)
    {
        // This is raw markup, so the scope attribute has to be written literally here rather than
        // through ScopeAttribute.
        builder.AddMarkupContent(0, "<dotlottie-player src=\"/animations/pricing/success-animation.json\" background=\"Transparent\" speed=\"1\" class=\"success-animation\" direction=\"1\" mode=\"normal\" autoplay b-frqthsycrs></dotlottie-player>");

        builder.OpenComponent<CytavanPlainText>(1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Typo", Typo.body1);
        // The bold title is built as a separate fragment, so its sequence numbers restart at 0.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(0, "b");
            title.AddAttribute(1, ScopeAttribute);
            // The cast uses LocalizedString's implicit conversion to obtain the translated text.
            title.AddContent(2, (string)_localizer["purchase_success_txt1"]);
            title.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(5);
        builder.AddComponentParameter(6, "Class", "pricing-success-text");
        builder.AddComponentParameter(7, "Typo", Typo.inherit);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(0, (string)_localizer["purchase_success_txt2"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanButton>(9);
        builder.AddComponentParameter(10, "Text", (string)_localizer["go_to_skins_button"]);
        builder.AddComponentParameter(11, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(12, "FullWidth", true);
        builder.AddComponentParameter(13, "Color", Color.Primary);
        builder.AddComponentParameter(14, "Variant", Variant.Filled);
        builder.AddComponentParameter(15, "Class", "mt-7");
        // The link is built by ClientConstants from the "skin-tab" key and a null second argument;
        // the resulting URL format is defined there.
        builder.AddComponentParameter(16, "Href", ClientConstants.GetApplicationSettingsUrl("skin-tab", null));
        builder.CloseComponent();
    }

    #endregion
}
