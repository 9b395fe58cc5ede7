/*
 * Shows a confirmation overlay for redeeming a free trial whose activation deadline is not yet
 * pressing, and offers either to redeem now or to postpone. OnParametersSet turns the voucher
 * runtime and the remaining activation time into localized strings kept in two fields.
 * BuildRenderTree later puts those strings into the title and the second paragraph. Each button
 * first awaits the inherited CloseAsync and only then invokes the parent's callback. Resource keys
 * are resolved through the localizer typed on ConfirmSavingOverlay, so they come from that type's
 * resources.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.FreeTrials;

namespace Cytavan.Client.Data.Components.Overlays;

public class ConfirmNonUrgentFreeTrialRedemptionOverlay : OverlayComponent
{
    /// <summary>
    /// These thresholds are compared against whole days left. More than 2 days shows days only,
    /// exactly 2 days shows days plus hours, and anything less falls back to total hours.
    /// </summary>
    private const int DaysThresholdForDisplayingDaysOnly = 2;
    private const int DaysThresholdForDisplayingDaysAndHours = 1;

    /// <summary>
    /// These cached localized texts are rebuilt in OnParametersSet and read while rendering. They
    /// start as empty strings rather than null.
    /// </summary>
    private string _runtimeHoursString = string.Empty;
    private string _timeLeftToRedeemString = string.Empty;

    [Inject]
    private IStringLocalizer<ConfirmSavingOverlay> _localizer { get; init; } = null!;

    [Parameter]
    [EditorRequired]
    public required FreeTrialDto FreeTrialDto { get; init; }

    [Parameter]
    public EventCallback OnRedeemClicked { get; set; }

    [Parameter]
    public EventCallback OnCancelClicked { get; set; }

    protected override void OnParametersSet()
    {
        // A runtime of 0 or 1 takes the singular key, and only values above 1 use the plural key.
        _runtimeHoursString = FreeTrialDto.Voucher.RuntimeInHours > 1
            ? _localizer["for_unit_hours", FreeTrialDto.Voucher.RuntimeInHours]
            : _localizer["for_unit_hour", FreeTrialDto.Voucher.RuntimeInHours];

        // Both casts truncate toward zero, so 2 days 23 hours gives totalDays 2 and totalHours 71.
        var totalDays = (int)FreeTrialDto.TimeLeftToActivate.TotalDays;
        var totalHours = (int)FreeTrialDto.TimeLeftToActivate.TotalHours;

        if (totalDays > DaysThresholdForDisplayingDaysOnly)
        {
            _timeLeftToRedeemString = _localizer["unit_days", totalDays];
        }
        else if (totalDays > DaysThresholdForDisplayingDaysAndHours)
        {
            // This branch is reached only when totalDays is exactly 2. Hours is the hour part of
            // the TimeSpan (0 to 23), not the total, so 2 days 5 h 30 min shows 2 days and 5
            // hours.
            var hours = FreeTrialDto.TimeLeftToActivate.Hours;
            var daysString = "unit_days";
            var hoursString = hours > 1 ? "unit_hours" : "unit_hour";

            // The inner LocalizedString values are passed as format arguments and expand to their
            // text when the outer pattern is formatted.
            _timeLeftToRedeemString = _localizer["days_and_hours_text", _localizer[daysString, totalDays], _localizer[hoursString, hours]];
        }
        else
        {
            // This branch covers anything under 2 whole days. For example, 1 day 20 hours shows 44
            // hours, and under one hour totalHours is 0, which takes the singular key.
            var hoursString = totalHours > 1 ? "unit_hours" : "unit_hour";

            _timeLeftToRedeemString = _localizer[hoursString, totalHours];
        }

        base.OnParametersSet();
    }

    /// <summary>
    /// The overlay is closed first, so the parent's redeem handler runs only after CloseAsync has
    /// completed.
    /// </summary>
    private async Task RedeemButtonClickedAsync()
    {
        await CloseAsync();
        await OnRedeemClicked.InvokeAsync();
    }

    private async Task CancelButtonClickedAsync()
    {
        await CloseAsync();
        await OnCancelClicked.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals in source order, which Blazor's diffing relies on to
        // match frames between renders. Keep them unique and increasing when adding content.
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "confirm-saving-overlay z-100");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(4, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<CytavanPlainText>(5);
            body.AddComponentParameter(6, "Typo", Typo.h3);
            body.AddComponentParameter(7, "Class", "info-overlay__title");
            body.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "b");
                content.AddContent(10, _localizer["free_trial_popup_title", _runtimeHoursString].Value);
                content.CloseElement();
            }));
            body.CloseComponent();
            body.AddMarkupContent(11, "\r\n        <br>\r\n        ");

            body.OpenComponent<CytavanPlainText>(12);
            body.AddComponentParameter(13, "Typo", Typo.inherit);
            body.AddComponentParameter(14, "Class", "info-overlay__text");
            body.AddComponentParameter(15, "Style", "display: block;");
            body.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                // Wrapping the text in MarkupString makes the localized value render as HTML
                // instead of escaped text.
                content.AddContent(17, new MarkupString(_localizer["free_trial_popup_text"]));
            }));
            body.CloseComponent();
            body.AddMarkupContent(18, "\r\n        ");

            body.OpenComponent<CytavanPlainText>(19);
            body.AddComponentParameter(20, "Typo", Typo.inherit);
            body.AddComponentParameter(21, "Class", "info-overlay__text");
            body.AddComponentParameter(22, "Style", "display: block;");
            body.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                // The remaining-time text computed in OnParametersSet is formatted into this
                // paragraph, which is also rendered as markup.
                content.AddContent(24, new MarkupString(_localizer["free_trial_popup_non_urgent_text_two", _timeLeftToRedeemString]));
            }));
            body.CloseComponent();
            body.AddMarkupContent(25, "\r\n\r\n        ");

            body.OpenElement(26, "div");
            body.AddAttribute(27, "class", "mt-9 d-flex flex-row justify-center confirm-saving-overlay__buttons");

            body.OpenComponent<CytavanButton>(28);
            body.AddComponentParameter(29, "Text", _localizer["free_trial_popup_non_urgent_delay_button"].Value);
            body.AddComponentParameter(30, "TextColor", "var(--tertiary-btn-color)");
            body.AddComponentParameter(31, "Variant", Variant.Outlined);
            // The outlined postpone button is wired to the cancel path, which closes the overlay
            // and then raises OnCancelClicked.
            body.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClickedAsync));
            body.AddComponentParameter(33, "Class", "mr-2");
            body.CloseComponent();
            body.AddMarkupContent(34, "\r\n\r\n            ");

            body.OpenComponent<CytavanButton>(35);
            body.AddComponentParameter(36, "Text", _localizer["free_trial_popup_redeem_button"].Value);
            body.AddComponentParameter(37, "TextColor", "var(--primary-btn-color)");
            body.AddComponentParameter(38, "Color", Color.Primary);
            body.AddComponentParameter(39, "Variant", Variant.Filled);
            body.AddComponentParameter(40, "Class", "ml-2");
            body.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RedeemButtonClickedAsync));
            body.CloseComponent();

            body.CloseElement();
        }));
        // Stores the rendered CytavanOverlay instance in the inherited _overlay field.
        builder.AddComponentReferenceCapture(42, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
