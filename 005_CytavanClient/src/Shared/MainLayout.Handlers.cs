/*
 * Connects the main layout's UI to events from paired mobile and overlay companion apps, the
 * active game service and a SignalR notification hub. Companion-app events update the two
 * connection states, forward game and cheat commands to the game services, and record analytics
 * events. Overlay callbacks open and close dialogs and register the layout's startup overlays with
 * their display conditions. The hub connection must be built by InstantiateHubConnection before
 * ConnectToNotificationsHub starts it, and HubConnection_Closed reconnects through the same retry
 * loop.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Timers;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MobileAppConnectivity;
using MudBlazor;
using OverlayConnectivity;
using Cytavan.FrontendComponents.Components.Interfaces;
using Cytavan.Models.Notifications;
using Cytavan.Models.Achievements;
using Cytavan.Models.Banners;
using Cytavan.Models.Enums;
using Cytavan.Models.CompanionApps;
using Cytavan.Models.User;
using Cytavan.Models.Constants;
using System.Linq;
using MessagePack;
using CommunityToolkit.Mvvm.Messaging;
using Cytavan.Models.FreeTrials;
using Cytavan.Models.Vouchers;
using Cytavan.Models.Cheats;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Net.Http.Headers;

namespace Cytavan.Client.Shared;

public partial class MainLayout : LayoutComponentBase, IAsyncDisposable
{
    #region CompanionApps

    /// <summary>
    /// The sender tells which companion server connected, so only the matching state (mobile or
    /// overlay) becomes Connected and is tracked. InvokeAsync runs StateHasChanged through the
    /// component's dispatcher, because these handlers are raised by connection events and not by
    /// the UI.
    /// </summary>
    private async void AppConnection_AppConnected(object sender, EventArgs e)
    {
        if (sender is AppServer appServer)
        {
            _mobileConnectionState = CompanionAppConnectionStates.Connected;
            await MatomoProviderJs.TrackEvent(_jsRuntime,
                MatomoEventConstants.EventCategoryCompanionApps,
                MatomoEventConstants.EventActionConnectMobileApp);
        }
        else if (sender is OverlayServer overlayServer)
        {
            _overlayConnectionState = CompanionAppConnectionStates.Connected;
            await MatomoProviderJs.TrackEvent(_jsRuntime,
                MatomoEventConstants.EventCategoryCompanionApps,
                MatomoEventConstants.EventActionConnectGamebarOverlay);
        }

        await InvokeAsync(StateHasChanged);
    }

    private async void AppConnection_VerificationMessageReceived(object sender, MobileAppConnectivity.Models.VerificationMessageDto e)
    {
        // A pairing request during the guided tour is ignored, so no confirm overlay interrupts
        // it.
        if (_clientTourService.IsUserOnTour) return;

        _mobileConnectionState = CompanionAppConnectionStates.Connecting;
        // The stored code is what the confirm overlay shows; the user's answer then goes through
        // ConnectionConfirm or ConnectionDeny.
        _verificationCode = e.VerificationCode;
        await _connectionConfirmOverlay.OpenAsync();

        await InvokeAsync(StateHasChanged);
    }

    private async void AppConnection_TrustedDeviceUpdated(object sender, string e)
    {
        // The data store is loaded, changed and saved again, so the last trusted device outlives
        // the session.
        var db = await _dataService.LoadAsync(true);
        db.LastTrustedAppDevice = e;
        await _dataService.SaveAsync(db);
    }

    private async void AppConnection_GameStatusReceived(object sender, GameStatusDto e)
    {
        // An activation request only toggles the game that is running or selected. For any other
        // game the handler returns here, so a favourite flag sent in the same message is dropped
        // too.
        if (e.Activate != null)
        {
            if ((_activeGameService.ActiveGameTile?.GameId == e.GameId) || (_activeGameService.SelectedGame?.Id == e.GameId))
            {
                await _activeGameService.StartStopGame(_jsRuntime, e.GameId);
            }
            else
            {
                return;
            }
        }

        if (e.MarkAsFavourite != null)
        {
            await _gameClientService.SetIsFavorite(_jsRuntime, e.GameId, e.MarkAsFavourite.Value);
            await InvokeAsync(StateHasChanged);
        }
    }

    private async void App_CheatStatusReceived(object sender, CheatStatusDto e)
    {
        if (e.MarkAsFavourite != null)
        {
            // Favourite and activation are sent as separate updates, so one message can carry
            // both.
            var cheatUpdateObject = new CheatUpdateType.Favorite(e.CheatId, e.MarkAsFavourite.Value);

            await _activeGameService.UpdateCheat(_jsRuntime, cheatUpdateObject);
        }

        if (e.Activate != null)
        {
            await _activeGameService.UpdateCheat(_jsRuntime, new CheatUpdateType.Activation(e.CheatId, e.Activate.Value));
        }
    }

    private async void App_CheatValueReceived(object? sender, CheatValueDto e)
    {
        await _activeGameService.UpdateCheat(_jsRuntime,
            new CheatUpdateType.CustomValue(e.CheatId, e.NewValue.ToString(CultureInfo.InvariantCulture)));
    }

    #endregion

    private async void ActiveGame_OnGameStartStop(ActiveGameTileDto game)
    {
        if (_clientTourService.IsUserOnTour) return;

        // A null game means the game stopped; the field is still cleared and the layout
        // re-rendered, but no history is written.
        ActiveGame = game;

        if (game != null)
        {
            var profile = await _profileService.LoadAsync(true);
            // The dictionary is keyed by game, so replaying a game only refreshes its timestamp
            // and does not add an entry.
            profile.LastPlayedGames[game.GameId] = DateTime.UtcNow;

            // Each start adds at most one entry, so removing the one with the earliest timestamp
            // once the count reaches 21 holds the history at 20 games.
            if (profile.LastPlayedGames.Count > 20)
            {
                var firstItem = profile.LastPlayedGames.OrderBy(x => x.Value).FirstOrDefault();
                profile.LastPlayedGames.Remove(firstItem.Key);
            }
            
            await _profileService.SaveAsync(profile);
        }

        await InvokeAsync(StateHasChanged);
    }

    private void LogoutOverlayOkBtn()
    {
        _navigationManager.NavigateTo("/logout", false, false);
    }

    #region ConnectionConfirmOverlay

    private async Task ConnectionDeny()
    {
        _mobileConnectionState = CompanionAppConnectionStates.Default;
        _appConnectionServer.ConfirmConnection(false);
        await _connectionConfirmOverlay.CloseAsync();
    }

    private async Task ConnectionConfirm()
    {
        _mobileConnectionState = CompanionAppConnectionStates.Connected;
        _appConnectionServer.ConfirmConnection(true);
        await _connectionConfirmOverlay.CloseAsync();
    }

    private async Task DisconnectDevices()
    {
        _appConnectionServer.DisconnectAll();
        _overlayConnectionServer.DisconnectAll();
        _mobileConnectionState = CompanionAppConnectionStates.Default;
        _overlayConnectionState = CompanionAppConnectionStates.Default;

        await MatomoProviderJs.TrackEvent(_jsRuntime,
            MatomoEventConstants.EventCategoryCompanionApps,
            MatomoEventConstants.EventActionDisconnectAllDevices);
    }

    #endregion
    private void OnMobileAppOverlayClosed()
    {
        _appOverlayOpen = false;
    }

    private async Task OnAchievementOverlayClosed()
    {
        await _achievementService.UserAchievementsMarkAsNotified();
    }

    private async Task CloseAchievementOverlay()
    {
        await _achievementUnlockedOverlay.CloseAsync();
    }

    private async Task CloseTrustpilotOverlay()
    {
        await _votedOnTrustpilotOverlay.CloseAsync();
    }

    private async Task GoToAchievements()
    {
        // Both overlays are closed before navigating, as either may be the one that led here.
        await _votedOnTrustpilotOverlay.CloseAsync();
        await _achievementUnlockedOverlay.CloseAsync();
        _navigationManager.NavigateTo("/achievements", false, false);
    }

    private static void BlockTitleBarNavigation()
    {
        // Sends a message through the weak-reference messenger to hide the title bar;
        // ClosePrivacyPolicyUpdateOverlay sends the matching message that shows it again.
        WeakReferenceMessenger.Default.Send(new TitleBarVisibilityMessage
        {
            IsVisible = false
        });
    }

    private async Task ClosePrivacyPolicyUpdateOverlay()
    {
        await _privacyPolicyUpdateOverlay.CloseAsync();

        WeakReferenceMessenger.Default.Send(new TitleBarVisibilityMessage
        {
            IsVisible = true
        });

        if (CytavanClientAuthenticationStateProvider.CurrentUser is null)
        {
            return;
        }

        // Setting the latest version makes OverlayPreconditionPrivacyPolicyUpdate return false, so
        // the overlay is not offered again.
        CytavanClientAuthenticationStateProvider.CurrentUser.LastSeenClientPrivacyVersion = AccountConstants.LatestPrivacyVersionClient;
    }

    private static async Task PrivacyClick()
    {
        var here = Directory.GetCurrentDirectory();

        // The UI culture name picks the file, for example "de-DE" gives wwwroot\privacy\de-DE.pdf;
        // if that file is missing, en.pdf is used, and if neither exists nothing is opened.
        var filename = Path.Combine(here, "wwwroot\\privacy\\" + CultureInfo.CurrentUICulture.Name + ".pdf");

        if (!File.Exists(filename))
        {
            filename = Path.Combine(here, "wwwroot\\privacy\\en.pdf");
        }

        if (File.Exists(filename))
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("file://" + filename);
        }
    }

    private async Task CloseStartSurveyOverlay()
    {
        await _startSurveyOverlay.CloseAsync();
        await _surveyOverlay.DoNotShowClicked();
    }

    private async Task OpenSurveyOverlay()
    {
        await _startSurveyOverlay.CloseAsync();
        await _surveyOverlay.OpenAsync();
    }

    public async Task OpenStartSurveyOverlayForSurvey(long surveyId)
    {
        // The survey id has to be set before the start overlay opens, because OpenSurveyOverlay
        // later shows _surveyOverlay without passing it.
        _surveyOverlay.SurveyId = surveyId;
        await _startSurveyOverlay.OpenAsync();

        this.StateHasChanged();
    }

    private async Task OpenSurveyCompletedOverlay(VoucherDto voucherDto)
    {
        // A voucher means the survey earned a reward that the completed overlay shows; without one
        // the page is force-reloaded.
        if (voucherDto != null)
        {
            _surveyVoucher = voucherDto;
            _httpClient = ClientHelpers.GetPooledHttpClient();
            _apiClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
            await _surveyCompletedOverlay.OpenAsync();
        }
        else
        {
            _navigationManager.Refresh(true);
        }
    }

    private async Task GoToPremiumTab()
    {
        await _surveyCompletedOverlay.CloseAsync();
        _navigationManager.NavigateTo(ClientConstants.GetProfileSettingsUrl("premium"), false, false);
    }

    private void ServeTheOverlays()
    {
        // Registration runs in three steps: clear, register each overlay with its number,
        // condition and flag as given, then FinishRegistration.
        _overlayService.Clear();

        _overlayService.RegisterOverlay(_rateUsOnTrustpilotOverlay, 100, _rateUsOnTrustpilotOverlay.DisplayPreconditionAsync, true);
        _overlayService.RegisterOverlay(_votedOnTrustpilotOverlay, 15, OverlayPreconditionVotedOnTrustpilot, false);
        _overlayService.RegisterOverlay(_privacyPolicyUpdateOverlay, 0, OverlayPreconditionPrivacyPolicyUpdate, true);
        _overlayService.RegisterOverlay(_skinSurveyOverlay, 23, OverlayPreconditionSkinSurveyAsync, true);
        _overlayService.RegisterOverlay(_achievementUnlockedOverlay, 25, OverlayPreconditionAchievementUnlocked, false);

        _overlayService.FinishRegistration();
    }

    private Task<bool> OverlayPreconditionVotedOnTrustpilot() => Task.FromResult(_votedOnTrustpilot && _trustpilotAchievement is not null);

    private Task<bool> OverlayPreconditionPrivacyPolicyUpdate()
    {
        // With no current user the lifted comparison null < version is false, so the overlay only
        // shows for a logged-in user whose last seen version is older.
        return Task.FromResult(CytavanClientAuthenticationStateProvider.CurrentUser?.LastSeenClientPrivacyVersion < AccountConstants.LatestPrivacyVersionClient);
    }

    private Task<bool> OverlayPreconditionAchievementUnlocked()
    {
        // True only outside the tour and when at least one unlocked achievement is not yet
        // notified; a null list gives null, which == true turns into false.
        return Task.FromResult(!_clientTourService.IsUserOnTour &&
                               CytavanClientAuthenticationStateProvider.CurrentUser?.UnlockedAchievements?
                                   .Where(ua => !ua.HasBeenNotified).Any() == true);
    }

    #region Signal_R

    /// <summary>
    /// MemberNotNull tells the compiler that _hubConnection is set once this method returns.
    /// </summary>
    [MemberNotNull(nameof(_hubConnection))]
    private void InstantiateHubConnection()
    {
        var url = new Uri(GlobalConfigs.NotificationHubUri);

        _hubConnection = new HubConnectionBuilder()
            .WithUrl(url, (options) =>
            {
                options.AccessTokenProvider = TokenFactory;
                // Only the two-letter code is sent, for example "de" for de-DE.
                options.Headers.Add(HeaderNames.AcceptLanguage,
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
              })
              .AddMessagePackProtocol()
              .Build();

        _hubConnection.On(nameof(ClientPushNotificationType.ReloadClientUser), async () =>
        {
            await _authProvider.UpdateCurrentUser();

            // A free trial may not be visible on the user yet when this notification arrives, so
            // the user is reloaded until it appears or the wait runs out.
            if (CytavanClientAuthenticationStateProvider.CurrentUser?.FreeTrial is null)
            {
                // Retry to get a user including a free trial that hasn't been saved to Db yet
                var retriesDuration = 250;
                var maxDelay = 30 * 1000;
                FreeTrialDto? freeTrial;
                do
                {
                    _logger.LogError("Retrying after free trial notification.");
                    // The wait doubles before each try: 500, 1000, 2000 and so on up to 32000 ms.
                    // After that try 32000 exceeds maxDelay and the loop stops, so seven tries
                    // span about 63.5 seconds.
                    retriesDuration += retriesDuration;
                    await Task.Delay(retriesDuration);
                    await _authProvider.UpdateCurrentUser();

                    freeTrial = CytavanClientAuthenticationStateProvider.CurrentUser?.FreeTrial;
                }
                while (freeTrial == null && retriesDuration <= maxDelay);
            }

            FetchNotifications();
        });

        _hubConnection.On(nameof(ClientPushNotificationType.ReloadClientCheats), async () =>
        {
            await _authProvider.UpdateCurrentUser();
            await _activeGameService.RefreshCheatsAsync(false);
            await InvokeAsync(StateHasChanged);
        });

        _hubConnection.On(nameof(ClientPushNotificationType.BannerUpdated), async () =>
        {
            await FetchBannersAsync();
            await InvokeAsync(StateHasChanged);
        });

        _hubConnection.On(nameof(ClientPushNotificationType.ClientUpdateAvailable), async () =>
        {
            _clientUpdateService.CheckForUpdates();
            await InvokeAsync(StateHasChanged);
        });
    }

    private async Task HubConnection_Closed(Exception? ex)
    {
        // "empty" is logged when the connection closed without an exception.
        _logger?.LogError("Hub connection closed: {Message}", ex?.Message ?? "empty");
        await ConnectToNotificationsHub();
    }

    private async Task ConnectToNotificationsHub()
    {
        var totalRetryTime = 5000;
        var delayTime = 100;

        // The loop stops on connection or once delayTime reaches 5000. Waits of 100, 200, 400,
        // 800, 1600 and 3200 ms give six start attempts over about 6.3 seconds, and the wait also
        // follows a successful attempt before the state is checked.
        while (_hubConnection != null && (_hubConnection.State != HubConnectionState.Connected &&
                                          delayTime < totalRetryTime))
        {
            try
            {
                await _hubConnection.StartAsync();
            }
            catch (Exception ex)
            {
                _logger?.LogError("Error while connecting to the hub: {Message}", ex.Message);
            }

            await Task.Delay(delayTime);
            delayTime += delayTime;
        }
    }
    private async Task<string> TokenFactory()
    {
        var authenticationState = await _authProvider.GetAuthenticationStateAsync();
        // The hub gets the value of the "token" claim, or an empty string when the user has no
        // such claim.
        var claim = authenticationState.User.Claims.FirstOrDefault(c => c.Type == "token");
        return claim?.Value ?? string.Empty;
    }

    private async Task FetchBannersAsync()
    {
        try
        {
            _httpClient = ClientHelpers.GetPooledHttpClient();
            _bannerApiClient = new CytavanApiBannerClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);

            var result = await _bannerApiClient.GetBannersAsync();
            // Banners are kept sorted by SortIndex in ascending order before listeners are told of
            // the change.
            Banners = result.Result.OrderBy(b => b.SortIndex).ToList();

            BannersUpdated?.Invoke(this, EventArgs.Empty);
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            // A failed request is logged and leaves Banners unchanged, so the hub handler that
            // called this does not fail.
            _logger.LogError(ex, "Failed to fetch banners.");
        }
    }

    #endregion
}
