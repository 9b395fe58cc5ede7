/*
 * Redeems voucher codes on the account page, either typed in by the user or passed in as the
 * Voucher parameter. The code is checked by the injected validator and then sent to the account
 * info service. A spinner overlay stays open while the request runs. A failure shows a localized
 * message in the invalid-voucher overlay. A success refreshes the signed-in user and the active
 * game's cheats, records a Matomo event, and opens the redeemed-items overlay.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Enums;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Data.Components.MyAccount;

public partial class VoucherRedemptionTab : MyAccountTabComponent
{
	[Inject] public IValidator<VoucherRedemptionViewModel> Validator { get; init; }
	[Inject] private IStringLocalizer _localizer { get; init; }
	[Inject] private NavigationManager _navigation { get; init; }
	[Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }
	[Inject] private IJSRuntime _jsRuntime { get; init; }
	[Inject] private IActiveGameService _activeGameService { get; init; }

    [CascadingParameter(Name = "CurrentUser")] public UserDto CurrentUser { get; set; }

    /// <summary>
    /// When set and a user is present, this code is redeemed automatically once, after the first
    /// render.
    /// </summary>
    [Parameter] public string Voucher { get; set; }

    public VoucherRedemptionViewModel Model { get; set; } = new();

    private bool _isModelValid;

    /// <summary>
    /// Resolved from ScopedServices in OnInitializedAsync rather than injected, so it is set before
    /// any redemption runs.
    /// </summary>
    private IAccountBasicInfoClientService _infoClientService { get; set; }

    private VoucherRedemptionResultDto _result = new();
    private string _errorMessage;

    /// <summary>
    /// These overlays are not assigned in this class; redemption opens and closes them, which is
    /// why auto-redemption waits until after the first render.
    /// </summary>
    private VoucherItemRedeemedOverlay _redeemedSuccesfullyOverlay;
    private InvalidVoucherOverlay _invalidVoucherOverlay;
    private CytavanOverlay _redeemingOverlay;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender && !string.IsNullOrEmpty(Voucher) && CurrentUser is not null)
        {
            Model.Code = Voucher;
            await RedeemVoucherAsync();
            // State changed during OnAfterRenderAsync is not shown until another render is
            // requested.
            StateHasChanged();
        }
    }

    private async Task RedeemVoucherAsync()
    {
        var isModelValid = (await Validator.ValidateAsync(Model)).IsValid;

        // Invalid input returns silently, before any overlay opens.
        if (!isModelValid)
            return;

        await _redeemingOverlay.OpenAsync();
        // Forces a render so the spinner is visible while the server call is awaited.
        StateHasChanged();

        (_result, _errorMessage) = await _infoClientService.RedeemVoucherAsync(Model.Code);

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            // A missing code gets its own message naming the code; other errors are matched by
            // name below.
            if (_errorMessage == "KeyNotFound")
                _errorMessage = _localizer["my_account_voucher_redemption_error_msg", Model.Code];
            else
            {
                // The text after the first dot is parsed as a VoucherErrors name, so "A.B" yields
                // B; input without a dot or with an unknown name throws.
                var error = Enum.Parse<VoucherErrors>(_errorMessage.Split('.')[1]);
                _errorMessage = ErrorHelper.MapError(_localizer, error);
            }

            await _redeemingOverlay.CloseAsync();
            await _invalidVoucherOverlay.OpenAsync();
            // Clearing the code empties the input for the next attempt, on both paths.
            Model.Code = null;
        }
        else
        {
            // Refreshes the signed-in user's data after the redemption.
            await _authenticationStateProvider.UpdateCurrentUser();
            // Prefixes each unlocked skin's image URI with the CDN domain before the success
            // overlay displays it.
            _result.UnlockedSkins.ForEach(s => s.ImageUri = AzureConstants.PrependCdnDomain(s.ImageUri));
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount, MatomoEventConstants.EventActionRedeemVoucher, "Redeemed the following voucher: " + Model.Code);

            await _activeGameService.RefreshCheatsAsync();

            await _redeemingOverlay.CloseAsync();
            await _redeemedSuccesfullyOverlay.OpenAsync();
            Model.Code = null;
        }
    }
}
