/*
 * Confirmation overlay for redeeming a free premium runtime. Each button first closes the overlay
 * through the base class and then notifies the parent through its own callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Helpers;

namespace Cytavan.Client.Data.Components.Overlays;

public partial class ConfirmFreePremiumRedemptionOverlay : OverlayComponent
{

    [Inject]
    private IStringLocalizer<ConfirmSavingOverlay> _localizer { get; init; }

    [Inject]
    private DatePresentationHelper _dateHelper { get; init; }

    /// <summary>
    /// Marked both required and EditorRequired, so a parent must supply the runtime.
    /// </summary>
    [Parameter, EditorRequired]
    public required int RuntimeInHours { get; init; }

    [Parameter]
    public EventCallback OnRedeemClicked { get; set; }

    [Parameter]
    public EventCallback OnCancelClicked { get; set; }

    private async Task RedeemButtonClickedAsync()
    {
        // Closing is awaited first, so the parent's handler runs after the overlay is hidden.
        await CloseAsync();
        await OnRedeemClicked.InvokeAsync();
    }

    private async Task CancelButtonClickedAsync()
    {
        await CloseAsync();
        await OnCancelClicked.InvokeAsync();
    }
}
