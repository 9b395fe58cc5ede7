using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanPricingHexagon : ComponentBase
{
    /// <summary>
    /// Used by the markup for the "recurring" and "per month" labels.
    /// </summary>
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;

    /// <summary>
    /// The data model which is displayed within the pricing hexagon.
    /// </summary>
    [Parameter]
    public PricingHexagonModel PricingModel { get; set; } = null!;

    /// <summary>
    /// The icon of the crown component which is displayed in the center of the pricing hexagon.
    /// </summary>
    [Parameter]
    public string CrownIcon { get; init; } = null!;

    /// <summary>
    /// Callback function if the user clicks the pricing hexagon.
    /// </summary>
    [Parameter]
    public EventCallback<long> Clicked { get; init; }

    /// <summary>
    /// If the hexagon be should be disabled and couldn't clicked by users.
    /// </summary>
    [Parameter]
    public string? Disabled { get; set; }

    private async Task OnComponentClicked()
    {
        // The membership id of the shown model goes to the callback. PricingModel must be set
        // before the first click, or this line throws.
        await Clicked.InvokeAsync(PricingModel.MembershipId);
    }
}
