/*
 * Shows the result of a redeemed voucher. It picks a headline image from the unlocked skins each
 * time parameters are set, and it opens or closes a wrapped overlay. Closing also notifies the
 * parent through a callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Skins;

namespace Cytavan.FrontendComponents.Components.Overlays;

public partial class VoucherItemRedeemedOverlay
{
    private CytavanOverlay? _overlay;

    [Parameter] public int RuntimeInHours { get; init; }
    [Parameter] public List<SkinDto> UnlockedSkins { get; init; } = [];
    [Parameter] public bool IsClient { get; init; }
    [Parameter] public EventCallback OnOverlayClose { get; init; }

    [Inject] private IStringLocalizer _localizer { get; init; } = default!;
    [Inject] private DatePresentationHelper _dateHelper { get; init; } = default!;
    private string _imageUri = default!;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Uses the image of the highest-tier skin. With tiers 1 and 3, the tier-3 image wins, and
        // on a tie the stable sort keeps list order. An empty list or a null ImageUri falls back
        // to the default path.
        _imageUri = UnlockedSkins.OrderByDescending(s => s.TierLevel).FirstOrDefault()?.ImageUri ?? "/images/myaccount/voucher_premium_redeemed.webp";
    }

    public async Task OpenAsync()
    {
        await _overlay!.OpenAsync();
        StateHasChanged();
    }

    public async Task CloseAsync()
    {
        await _overlay!.CloseAsync();
        StateHasChanged();
        // The parent is notified last, after the overlay has closed and a re-render has been
        // requested.
        await OnOverlayClose.InvokeAsync();
    }
}
