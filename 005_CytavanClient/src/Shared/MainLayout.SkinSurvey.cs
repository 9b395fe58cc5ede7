/*
 * Decides whether to show the skin survey overlay. It shows only to premium users, and only when
 * the loaded data contains the skin survey and the profile has not recorded seeing it. Showing it
 * saves that flag, so later calls return false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MobileAppConnectivity;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Constants;

namespace Cytavan.Client.Shared;

public partial class MainLayout : LayoutComponentBase, IAsyncDisposable
{
    private async Task<bool> OverlayPreconditionSkinSurveyAsync()
    {
        var user = CytavanClientAuthenticationStateProvider.CurrentUser;

        if (user?.AccountType != Models.Enums.AccountTypes.Premium)
        {
            return false;
        }

        var userProfile = await _profileService.LoadAsync(true);
        var dbData = await _dataService.LoadAsync(true);

        // Set on every call that gets past the premium check, even when the overlay then stays
        // hidden.
        _skinSurveyOverlay.SurveyId = SurveyConstants.SkinSurveyId;
        var isSurveyPresent = dbData.Data?.Surveys?.Any(s => s.Id == SurveyConstants.SkinSurveyId) ?? false;

        var shouldShowOverlay = isSurveyPresent && !userProfile.HasSeenSkinSurveyOverlay;

        if (shouldShowOverlay)
        {
            userProfile.HasSeenSkinSurveyOverlay = shouldShowOverlay;
            await _profileService.SaveAsync(userProfile);
        }

        return shouldShowOverlay;
    }
}
