/*
 * Renders one membership's pricing hexagon and raises Clicked with its MembershipId; Checked and
 * CheckedChanged follow Blazor's Value/ValueChanged naming for two-way binding of the recurring
 * toggle.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanPricingLargeHexagon : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Parameter] public PricingHexagonModel PricingModel { get; set; }
    [Parameter] public string CrownIcon { get; init; }
    [Parameter] public string BackgroundImagePath { get; init; }
    [Parameter] public bool Recurring { get; set; }
    [Parameter] public bool Checked { get; set; }
    [Parameter] public EventCallback<bool> CheckedChanged { get; set; }
    [Parameter] public EventCallback<long> Clicked { get; init; }

    /// <summary>
    /// Exactly one of the two labels carries "active": the checked label when Checked is true, the
    /// unchecked label otherwise.
    /// </summary>
    private string _checkedClass => Checked ? "recurring-text active" : "recurring-text";
    private string _unCheckedClass => Checked ? "recurring-text" : "recurring-text active";

    private async Task OnComponentClicked(MouseEventArgs args)
    {
        await Clicked.InvokeAsync(PricingModel.MembershipId);
    }
}
