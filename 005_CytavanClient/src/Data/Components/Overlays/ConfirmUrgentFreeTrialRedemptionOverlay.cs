/*
 * Shows a free-trial redemption overlay for the urgent case, where redeeming is the only action
 * offered. OnParametersSet formats the voucher runtime into a field that the title then uses.
 * Unlike the non-urgent variant, there is no remaining-time text, and the second paragraph is a
 * fixed localized string. The single button closes the overlay through the inherited CloseAsync
 * and then invokes OnRedeemClicked. The overlay's own close control, routed to OnOverlayClose, is
 * the only other way to leave.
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

public class ConfirmUrgentFreeTrialRedemptionOverlay : OverlayComponent
{
    /// <summary>
    /// Holds the localized runtime text and is rebuilt on each parameter update. For example, a
    /// runtime of 24 hours resolves the plural unit_hours entry with 24.
    /// </summary>
    private string _runtimeHoursString = string.Empty;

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
        // The singular key covers runtimes of 0 and 1, and the title string embeds this result.
        _runtimeHoursString = FreeTrialDto.Voucher.RuntimeInHours > 1
            ? _localizer["unit_hours", FreeTrialDto.Voucher.RuntimeInHours]
            : _localizer["unit_hour", FreeTrialDto.Voucher.RuntimeInHours];

        base.OnParametersSet();
    }

    /// <summary>
    /// Closing is awaited first, and the parent's redeem callback runs afterwards.
    /// </summary>
    private async Task RedeemButtonClickedAsync()
    {
        await CloseAsync();
        await OnRedeemClicked.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literals that Blazor's diffing matches across renders, so keep them
        // unique and in source order.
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
                // Wrapping the text in MarkupString makes HTML in the resource value render as
                // markup rather than escaped text.
                content.AddContent(17, new MarkupString(_localizer["free_trial_popup_text"]));
            }));
            body.CloseComponent();
            body.AddMarkupContent(18, "\r\n        ");

            body.OpenComponent<CytavanPlainText>(19);
            body.AddComponentParameter(20, "Typo", Typo.inherit);
            // The extra mt-4 class adds top spacing before the second paragraph.
            body.AddComponentParameter(21, "Class", "info-overlay__text mt-4");
            body.AddComponentParameter(22, "Style", "display: block;");
            body.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                // This text takes no arguments, so it does not depend on OnParametersSet.
                content.AddContent(24, new MarkupString(_localizer["free_trial_popup_urgent_text_two"]));
            }));
            body.CloseComponent();
            body.AddMarkupContent(25, "\r\n\r\n        ");

            body.OpenElement(26, "div");
            body.AddAttribute(27, "class", "mt-9 d-flex flex-row justify-center confirm-saving-overlay__buttons");

            // Only one button is rendered, so the body offers no postpone choice.
            body.OpenComponent<CytavanButton>(28);
            body.AddComponentParameter(29, "Text", _localizer["free_trial_popup_redeem_button"].Value);
            body.AddComponentParameter(30, "TextColor", "var(--primary-btn-color)");
            body.AddComponentParameter(31, "Color", Color.Primary);
            body.AddComponentParameter(32, "Variant", Variant.Filled);
            body.AddComponentParameter(33, "Class", "ml-2");
            body.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RedeemButtonClickedAsync));
            body.CloseComponent();

            body.CloseElement();
        }));
        // Stores the rendered CytavanOverlay instance in the inherited _overlay field.
        builder.AddComponentReferenceCapture(35, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
