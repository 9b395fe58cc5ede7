/*
 * Shows the bank-transfer details a user needs to prepay for a skin; the whole transfer record
 * arrives as JSON in one URL segment. Each time parameters are set, the page rebuilds the
 * breadcrumb trail and deserializes the segment into `_bankTransferDto`, or navigates to the
 * application settings page if the result is null. The render tree is built by hand: a window
 * title, a logo, the breadcrumbs, and a paper holding a vertical stack of explanatory text. That
 * stack also holds a row that pairs a column of localized labels with a column of the transfer
 * values, followed by a button back to the skin tab. `AddPlainText` wraps every text block in its
 * own render region so that callers can number their frames independently.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Payment;
using System.Text.Json;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

/// <summary>
/// The route binds the raw JSON text of a `BankTransferDto` to `SerializedBankDetails`, so the
/// whole transfer record is carried in the URL.
/// </summary>
[Authorize]
[Route("/pricing/skins/prepayment/{SerializedBankDetails}")]
public class SkinsPricingPrepayment : ComponentBase
{
    [Inject] IStringLocalizer _localizer { get; init; } = null!;
    [Inject] NavigationManager _navigationManager { get; init; } = null!;

    /// <summary>
    /// Each breadcrumb is paired with a flag that is handed to `CytavanBreadcrumbs`; only the third
    /// step is built with the flag set to true.
    /// </summary>
    private List<(BreadcrumbItem item, bool blink)> _breadcrumbs { get; set; } = new();
    [Parameter] public string SerializedBankDetails { get; set; } = null!;
    /// <summary>
    /// Assigned only when deserialization produces an object; on a null result the page navigates
    /// away instead.
    /// </summary>
    private BankTransferDto _bankTransferDto { get; set; } = null!;

    /// <summary>
    /// Runs on every parameter change, so a new serialized segment is deserialized again and
    /// replaces the earlier details.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        _breadcrumbs =
        [
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], ClientConstants.GetApplicationSettingsUrl("skin-tab", null), false), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, disabled: true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, disabled: true), true),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, disabled: true), false)
        ];

        // A JSON literal `null` yields null and takes the redirect branch, whereas malformed JSON
        // makes the call throw and never reaches the check.
        var bankTransferDto = JsonSerializer.Deserialize<BankTransferDto>(SerializedBankDetails);

        if (bankTransferDto is null)
        {
            // Uses client-side navigation without a forced reload and without replacing the
            // history entry.
            _navigationManager.NavigateTo("/settings/application", false, false);
        }
        else
        {
            _bankTransferDto = bankTransferDto;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants so Blazor's diff can match frames across renders; every
    /// Open call must be balanced by its Close in the same order, and the wrapper div opened at
    /// sequence 2 is closed last.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pricing-prepayment-wrapper");

        builder.OpenComponent<MudImage>(4);
        builder.AddComponentParameter(5, "Width", (int?)60);
        builder.AddComponentParameter(6, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
        builder.CloseComponent();

        builder.OpenComponent<CytavanBreadcrumbs>(7);
        builder.AddComponentParameter(8, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(9, "Breadcrumbs", _breadcrumbs);
        builder.AddComponentParameter(10, "IsClient", true);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(11);
        builder.AddComponentParameter(12, "Class", "pricing-paper-wrapper rounded-lg");
        // The paper's content is supplied as a method-group `RenderFragment` that `MudPaper`
        // renders inside itself.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", false);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderPaperStack);
        builder.CloseComponent();
    }

    /// <summary>
    /// Text blocks and line breaks alternate inside a column stack; the two `MarkupString` blocks
    /// insert their localized strings as raw HTML, while the `(string)` casts are rendered as
    /// encoded text.
    /// </summary>
    private void RenderPaperStack(RenderTreeBuilder builder)
    {
        AddPlainText(builder, 0, "pricing-prepayment-header-text", text =>
        {
            text.OpenElement(0, "b");
            text.AddContent(1, (string)_localizer["pricing_prepayment_h1"]);
            text.CloseElement();
        });

        builder.AddMarkupContent(1, "<br>");

        AddPlainText(builder, 2, null, text =>
            text.AddContent(0, new MarkupString(_localizer["pricing_prepayment_text_1"])));

        // A horizontal stack puts the labels column and the values column from `RenderBankDetails`
        // side by side.
        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, "Row", true);
        builder.AddComponentParameter(5, "Spacing", 0);
        builder.AddComponentParameter(6, "Class", "py-8");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderBankDetails);
        builder.CloseComponent();

        AddPlainText(builder, 8, null, text =>
            text.AddContent(0, new MarkupString(_localizer["pricing_skins_prepayment_text_2"])));

        builder.AddMarkupContent(9, "<br>");

        AddPlainText(builder, 10, null, text =>
            text.AddContent(0, (string)_localizer["pricing_skins_prepayment_text_3"]));

        builder.AddMarkupContent(11, "<br>");

        builder.OpenComponent<CytavanButton>(12);
        builder.AddComponentParameter(13, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(14, "Variant", Variant.Outlined);
        builder.AddComponentParameter(15, "Class", "mt-4");
        builder.AddComponentParameter(16, "Width", "fit-content");
        builder.AddComponentParameter(17, "FullWidth", false);
        builder.AddComponentParameter(18, "Text", (string)_localizer["go_to_skins_button"]);
        builder.AddComponentParameter(19, "Disabled", false);
        builder.AddComponentParameter(20, "Href", ClientConstants.GetApplicationSettingsUrl("skin-tab", null));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both columns list five entries in the same order, so the label at position n lines up with
    /// the value at position n; labels align to the end and values to the start so they meet in the
    /// middle.
    /// </summary>
    private void RenderBankDetails(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", false);
        builder.AddComponentParameter(2, "AlignItems", (AlignItems?)AlignItems.End);
        builder.AddComponentParameter(3, "Spacing", 1);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(headers =>
        {
            AddPlainText(headers, 0, "pricing-bank-detail-header", text => text.AddContent(0, (string)_localizer["pricing_prepayment_th_2"]));
            AddPlainText(headers, 1, "pricing-bank-detail-header", text => text.AddContent(0, (string)_localizer["pricing_prepayment_th_3"]));
            AddPlainText(headers, 2, "pricing-bank-detail-header", text => text.AddContent(0, (string)_localizer["pricing_prepayment_th_4"]));
            AddPlainText(headers, 3, "pricing-bank-detail-header", text => text.AddContent(0, (string)_localizer["pricing_prepayment_th_5"]));
            AddPlainText(headers, 4, "pricing-bank-detail-header", text => text.AddContent(0, (string)_localizer["pricing_prepayment_th_6"]));
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(5);
        builder.AddComponentParameter(6, "Row", false);
        builder.AddComponentParameter(7, "AlignItems", (AlignItems?)AlignItems.Start);
        builder.AddComponentParameter(8, "Spacing", 1);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(values =>
        {
            AddPlainText(values, 0, "pl-3", text => text.AddContent(0, _bankTransferDto.AccountHolderName));
            AddPlainText(values, 1, "pl-3", text => text.AddContent(0, _bankTransferDto.IBAN));
            AddPlainText(values, 2, "pl-3", text => text.AddContent(0, _bankTransferDto.BIC));
            AddPlainText(values, 3, "pl-3", text => text.AddContent(0, _bankTransferDto.Reference));
            AddPlainText(values, 4, "pl-3", text =>
            {
                // `AmountRemaining` is treated as minor units: 12345 becomes 123.45 with the N2
                // format under an en-US culture, followed by a space and the `Currency` text.
                text.AddContent(0, ((decimal)_bankTransferDto.AmountRemaining / 100m).ToString("N2"));
                text.AddContent(1, " ");
                text.AddContent(2, _bankTransferDto.Currency);
            });
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region starts a fresh sequence numbering, so each call can reuse sequences 0 to 3
    /// whatever sequence the caller passes. When `cssClass` is null, the `Class` parameter is left
    /// out entirely and the component keeps its default.
    /// </summary>
    private static void AddPlainText(RenderTreeBuilder builder, int sequence, string? cssClass, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.inherit);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
