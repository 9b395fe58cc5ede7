/*
 * Shows a signed-in user the Multibanco payment details for a skin purchase, read from a route
 * segment that holds URL-encoded JSON for a MultibancoDto. OnParametersSetAsync builds the
 * breadcrumb trail, then decodes and deserializes that segment; if no object results, it navigates
 * to the skin tab's error URL instead. BuildRenderTree draws nothing until _multibancoDto is set,
 * then renders the page title, logo, breadcrumbs and a paper card. The card's content comes from a
 * chain of RenderFragment methods: a stack with the title and texts, a grid of entity, reference,
 * amount and expiry rows, and two buttons.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.Payment;
using System.Text.Json;
using System.Web;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Authorize]
[Route("/pricing/skins/multibanco/{SerializedMultibancoDetails}")]
public class SkinsPricingMultibanco : ComponentBase
{
    /// <summary>
    /// Added with no value to every element this component opens itself (wrapper div, title b, br,
    /// button div), but not to markup rendered inside child components.
    /// </summary>
    private const string ScopeAttribute = "b-7u7w3ul2uu";

    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private NavigationManager _navigationManager { get; init; } = null!;

    /// <summary>
    /// Raw route segment, still URL-encoded; it is decoded and parsed on each parameter set.
    /// </summary>
    [Parameter]
    public string SerializedMultibancoDetails { get; set; } = null!;

    /// <summary>
    /// Assigned only after a successful deserialize, so BuildRenderTree uses a null check on it to
    /// skip rendering.
    /// </summary>
    private MultibancoDto _multibancoDto { get; set; } = null!;

    /// <summary>
    /// Only the third crumb carries true; the flag is handed unchanged to CytavanBreadcrumbs.
    /// </summary>
    private List<(BreadcrumbItem, bool)> _breadcrumbs { get; set; } = new();

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Passing null as the second argument gives the plain skin tab URL, whereas the failure
        // path below passes ErrorConstants.DefaultError.
        var coinsPagePath = ClientConstants.GetApplicationSettingsUrl("skin-tab", null);

        // The first crumb links back to the skin tab; the other three get no href and are passed
        // true as disabled.
        _breadcrumbs = [
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], coinsPagePath), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, true), true),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, true), false)
        ];

        MultibancoDto? multibancoDto = null;

        try
        {
            // Reverses URL encoding (for example "%22" back to a quote) before the text is read as
            // JSON.
            var urlDecodedMultibancoDetails = HttpUtility.UrlDecode(SerializedMultibancoDetails);
            multibancoDto = JsonSerializer.Deserialize<MultibancoDto>(urlDecodedMultibancoDetails);
        }
        catch (Exception)
        {
        }

        // Reached both when decoding or parsing threw, since the empty catch leaves the variable
        // null, and when the JSON is the literal null.
        if (multibancoDto is null)
        {
            var errorUrl = ClientConstants.GetApplicationSettingsUrl("skin-tab", ErrorConstants.DefaultError);
            _navigationManager.NavigateTo(errorUrl);

            // Returning here leaves _multibancoDto as it was, so on a first load nothing renders
            // while the navigation happens.
            return;
        }

        _multibancoDto = multibancoDto;
    }

    private void NavigateToHome()
    {
        _navigationManager.NavigateTo("/home");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Covers the first render, which can run before the async parameter step finishes, and the
        // failure path.
        if (_multibancoDto is null)
        {
            return;
        }

        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pricing-multibanco-wrapper");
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
        // The method group becomes the MudPaper's child content, so RenderPaperContent runs with
        // the builder for the paper's children.
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", false);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderStackContent);
        builder.CloseComponent();
    }

    private void RenderStackContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.inherit);
        builder.AddComponentParameter(2, "Class", "pricing-multibanco__title");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(0, "b");
            title.AddAttribute(1, ScopeAttribute);
            title.AddContent(2, (string)_localizer["pricing_prepayment_h1"]);
            title.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(4, "br");
        builder.AddAttribute(5, ScopeAttribute);
        builder.CloseElement();

        builder.OpenComponent<CytavanPlainText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.inherit);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, new MarkupString(_localizer["pricing_multibanco_text_1"]))));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(9);
        builder.AddComponentParameter(10, "Spacing", 0);
        builder.AddComponentParameter(11, "Class", "grid-container my-8 pricing-multibanco-details");
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)RenderDetails);
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(13);
        builder.AddComponentParameter(14, "Typo", Typo.inherit);
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, new MarkupString(_localizer["pricing_skins_multibanco_text_2"]))));
        builder.CloseComponent();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "pricing-multibanco-btns");
        builder.AddAttribute(18, ScopeAttribute);

        builder.OpenComponent<CytavanButton>(19);
        builder.AddComponentParameter(20, "Class", "back-btn");
        builder.AddComponentParameter(21, "FullWidth", false);
        builder.AddComponentParameter(22, "Text", (string)_localizer["pricing_prepayment_index_link"]);
        builder.AddComponentParameter(23, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(24, "Variant", Variant.Outlined);
        builder.AddComponentParameter(25, "Width", "fit-content");
        builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToHome));
        builder.CloseComponent();

        // A literal space keeps a gap between the two inline buttons.
        builder.AddMarkupContent(27, " ");

        builder.OpenComponent<CytavanButton>(28);
        builder.AddComponentParameter(29, "Class", "copy-voucher-url-btn");
        builder.AddComponentParameter(30, "Color", Color.Primary);
        // The voucher link passes through GetVoucherHref, so a URL that fails the check yields a
        // null Href.
        builder.AddComponentParameter(31, "Href", GetVoucherHref(_multibancoDto.VoucherURL));
        builder.AddComponentParameter(32, "IsClient", true);
        builder.AddComponentParameter(33, "Target", "_blank");
        builder.AddComponentParameter(34, "Text", (string)_localizer["open_in_browser"]);
        builder.AddComponentParameter(35, "TextColor", "#0B1632");
        builder.AddComponentParameter(36, "Variant", Variant.Filled);
        builder.AddComponentParameter(37, "Width", "max-content");
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns the input unchanged only when it parses as an absolute URI with http or https
    /// scheme; null, relative text or other schemes such as "mailto:x" return null.
    /// </summary>
    private static string? GetVoucherHref(string? voucherUrl)
    {
        return Uri.TryCreate(voucherUrl, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp)
            ? voucherUrl
            : null;
    }

    private void RenderDetails(RenderTreeBuilder builder)
    {
        // AmountRemaining is in hundredths: 1999 gives 19.99, and 123456 gives 1,234.56 under an
        // English culture, since "N2" uses the current culture's separators.
        var amount = ((decimal)_multibancoDto.AmountRemaining / 100m).ToString("N2");

        RenderDetailRow(builder, 0, _localizer["pricing_multibanco_th1"], _multibancoDto.Entity);
        RenderDetailRow(builder, 1, _localizer["pricing_multibanco_th2"], _multibancoDto.Reference);
        RenderDetailRow(builder, 2, _localizer["pricing_prepayment_th_6"], $"{amount} {_multibancoDto.Currency}");
        // The expiry is converted to the running process's local time and printed with the current
        // culture's default format.
        RenderDetailRow(builder, 3, _localizer["pricing_multibanco_th4"], _multibancoDto.ExpirationDate.ToLocalTime().ToString());
    }

    private static void RenderDetailRow(RenderTreeBuilder builder, int sequence, string head, string? text)
    {
        // Each row and cell opens a region, so the fixed sequence numbers 0–4 reused inside
        // RenderDetailCell stay distinct per call, letting the diff match rows correctly.
        builder.OpenRegion(sequence);
        RenderDetailCell(builder, 0, "pricing-multibanco-details__head", head);
        RenderDetailCell(builder, 1, "pricing-multibanco-details__text", text);
        builder.CloseRegion();
    }

    private static void RenderDetailCell(RenderTreeBuilder builder, int sequence, string cssClass, string? content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        // Each cell fills the full width on extra-small screens and half from small upward, so
        // head and text sit side by side there.
        builder.AddComponentParameter(2, "xs", 12);
        builder.AddComponentParameter(3, "sm", 6);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanPlainText>(0);
            item.AddComponentParameter(1, "Class", $"{cssClass}--inner");
            item.AddComponentParameter(2, "Typo", Typo.inherit);
            // A null content, such as a missing Entity or Reference, adds nothing, leaving an
            // empty text cell.
            item.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner => inner.AddContent(0, content)));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
