/*
 * Shared Blazor layout of the MAUI client that picks which overlay to show, runs the guided client
 * tour and keeps the page background and title bar in line with the user's skin. After each
 * render, OnAfterRenderAsync puts the client tour first, then the client-update prompt, then any
 * overlay queued by the overlay service. The Tour* methods take step objects from
 * ClientTourService, copy their progress, title, text and skip visibility into the steps overlay,
 * and navigate to the step's URL. Handlers for data sync, authentication, navigation,
 * companion-app connections and client updates update shared fields and request re-renders.
 * DisposeAsync detaches these handlers.
 */
#pragma warning disable CS0067, S3963
using System.Globalization;
using System.Net.Http;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MobileAppConnectivity;
using MobileAppConnectivity.Models;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components.Interfaces;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Notifications;
using Cytavan.Models.Skins;
using Cytavan.Models.User;
using OverlayConnectivity;
using Cytavan.Models.CompanionApps;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Shared;

public partial class MainLayout : LayoutComponentBase, IAsyncDisposable
{
    #region Components

    /// <summary>
    /// Tour overlays, by the step numbers that open them: start for step 0, steps for steps between
    /// 0 and LastStepNumber, ended for LastStepNumber, and skip as the confirmation shown over any
    /// of them.
    /// </summary>
    private ClientTourOverlay _clientTourStartOverlay;
    private ClientTourOverlay _clientTourStepsOverlay;
    private ClientTourOverlay _clientTourSkipOverlay;
    private ClientTourOverlay _clientTourEndedOverlay;
    private SurveyOverlay _surveyOverlay;
    private SurveyOverlay _skinSurveyOverlay;

    #endregion

    #region Injections

    [Inject] private IJSRuntime _jsRuntime { init; get; }
    [Inject] private IStringLocalizer _localizer { init; get; }
    [Inject] private NavigationManager _navigationManager { init; get; }
    [Inject] private ILogger<MainLayout> _logger { init; get; }
    [Inject] private AppServer _appConnectionServer { init; get; }
    [Inject] private OverlayServer _overlayConnectionServer { init; get; }
    [Inject] private IAccountBasicInfoClientService _accountService { init; get; }
    [Inject] private IAchievementService _achievementService { init; get; }
    [Inject] private IActiveGameService _activeGameService { init; get; }
    [Inject] private IGameClientService _gameClientService { init; get; }
    [Inject] private IGameRequestClientService _gameRequestClientService { init; get; }
    [Inject] private IOverlayService _overlayService { init; get; }
    [Inject] private ClientTourService _clientTourService { init; get; }
    [Inject] private ClientUpdateService _clientUpdateService { init; get; }
    [Inject] private ClientShutdownService _clientShutdownService { init; get; }
    [Inject] private GameCrawler _gameCrawler { init; get; }
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { init; get; }
    [Inject] private UserProfileStorageService _profileService { init; get; }
    [Inject] private SyncDataService _dataService { init; get; }

    /// <summary>
    /// Filled from the query string; when true on the first render, the Trustpilot achievement is
    /// unlocked through the API.
    /// </summary>
    [SupplyParameterFromQuery(Name = "votedOnTrustpilot")]
    private bool _votedOnTrustpilot { get; set; }

    #endregion

    #region Private properties

    private ICytavanOverlay _achievementUnlockedOverlay;
    private ICytavanOverlay _connectionConfirmOverlay;
    private ICytavanOverlay _logoutOverlay;
    private ICytavanOverlay _mobileAppOverlay;
    private ICytavanOverlay _votedOnTrustpilotOverlay;
    private ICytavanOverlay _privacyPolicyUpdateOverlay;
    private ICytavanOverlay _rateUsOnTrustpilotOverlay;
    private ICytavanOverlay _startSurveyOverlay;
    private ICytavanOverlay _surveyCompletedOverlay;
    /// <summary>
    /// Badge image paths, chosen from the current UI culture in SetParametersAsync.
    /// </summary>
    private string _applebadge;
    private string _googlebadge;
    private string _msbadge;
    private HubConnection _hubConnection;
    private AchievementDto _clientTourAchievement;
    private AchievementDto _trustpilotAchievement;
    private AchievementDto _surveyAchievement;
    private ActiveGameTileDto ActiveGame;
    private UserSkinDto _selectedSkin;
    private VoucherDto _surveyVoucher;
    private HttpClient _httpClient;
    private CytavanApiUserClient _apiClient;
    private CytavanApiBannerClient _bannerApiClient;

    /// <summary>
    /// Drives _displayNotification, which is true only for a positive count, so zero or a negative
    /// value hides the indicator.
    /// </summary>
    private int _newNotificationsCount;
    private int _verificationCode;
    private bool _displayNotification => _newNotificationsCount > 0;
    private bool _appOverlayOpen;
    /// <summary>
    /// Set before the first await in DataService_OnDataUpdated, so a second data update that
    /// arrives while a sync is running returns at once.
    /// </summary>
    private bool _syncTriggered;
    private bool _tourVersionDropdownExpanded;
    private bool _clientClosing;
    private ICytavanOverlay _clientUpdateOverlay;
    /// <summary>
    /// Tracks whether this component has opened the update overlay, so repeated state changes
    /// neither reopen nor reclose it.
    /// </summary>
    private bool _clientUpdateOverlayOpen;
    private bool _prefersReducedMotion;

    /// <summary>
    /// One state per companion channel; AppConnection_AppDisconnected resets the matching one to
    /// Default.
    /// </summary>
    private CompanionAppConnectionStates _mobileConnectionState;
    private CompanionAppConnectionStates _overlayConnectionState;

    #endregion

    #region Events

    public event EventHandler NotificationsUpdated;
    public event EventHandler BannersUpdated;

    #endregion

    #region Fetch data methods

    /// <summary>
    /// True only when a current user exists and is an EliteMember, so a null user counts as a
    /// non-member. The three members below switch the pricing menu between its premium and pricing
    /// variants; for members the icon keeps no inline style.
    /// </summary>
    private static bool _hasActiveMembership => CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType == AccountTypes.EliteMember;
    
    private string _pricingMenuTooltipText => _localizer[_hasActiveMembership ? "client_mainmenu_tooltip_active_premium" : "client_mainmenu_tooltip_pricing"];

    private static string _pricingMenuHref => _hasActiveMembership ? "/premium" : "/pricing";

    private static string _pricingMenuIconStyle => _hasActiveMembership ? "" : "background-color: var(--premium-color)";
    
    #endregion
    
    /// <summary>
    /// Closed is detached before the hub is disposed, so disposing the connection does not call
    /// back into a component that is being torn down.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection != null)
        {
            _hubConnection.Closed -= HubConnection_Closed;
            await _hubConnection.DisposeAsync();
        }

        _hubConnection = null;

        // Removes every messenger registration this instance holds. Both servers share the same
        // handlers, which is why each one is detached from both servers separately.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _dataService.OnDataUpdated -= DataService_OnDataUpdated;
        _navigationManager.LocationChanged -= NavigationManager_LocationChanged;
        _appConnectionServer.TrustedDeviceUpdated -= AppConnection_TrustedDeviceUpdated;
        _appConnectionServer.VerificationMessageReceived -= AppConnection_VerificationMessageReceived;
        _appConnectionServer.AppConnected -= AppConnection_AppConnected;
        _appConnectionServer.AppDisconnected -= AppConnection_AppDisconnected;
        _appConnectionServer.GameStatusReceived -= AppConnection_GameStatusReceived;
        _appConnectionServer.CheatStatusReceived -= App_CheatStatusReceived;
        _appConnectionServer.CheatValueReceived -= App_CheatValueReceived;
        _overlayConnectionServer.OverlayConnected -= AppConnection_AppConnected;
        _overlayConnectionServer.OverlayDisconnected -= AppConnection_AppDisconnected;
        _overlayConnectionServer.GameStatusReceived -= AppConnection_GameStatusReceived;
        _overlayConnectionServer.CheatStatusReceived -= App_CheatStatusReceived;
        _overlayConnectionServer.CheatValueReceived -= App_CheatValueReceived;
        _authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
        _authProvider.OnUserStampChanged -= AuthProvider_OnUserStampChanged;
        _activeGameService.OnGameStartStop -= ActiveGame_OnGameStartStop;
        _clientUpdateService.StateChanged -= ClientUpdateService_StateChanged;
        // Clears the navigation manager handed to MauiNavigatorService, so it keeps no reference
        // to this disposed layout.
        MauiNavigatorService.SetNavigationManager(null);

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns the list instance itself, not a copy, so changes a caller makes to it show in the
    /// layout's own notifications.
    /// </summary>
    public List<NotificationDto> GetNotifications()
    {
        return _notifications;
    }

    /// <summary>
    /// Subscribes to data updates before the base call applies parameters.
    /// DataService_OnDataUpdated removes this subscription after its first full run.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        _dataService.OnDataUpdated += DataService_OnDataUpdated;

        var currentUiCulture = CultureInfo.CurrentUICulture.Name;
        // Romanian, Slovak and Czech use the English images. Every other culture name is put
        // straight into the file name, so "de" gives app_banner_apple_de.webp and "en-US" gives
        // app_banner_apple_en-US.webp.
        if (currentUiCulture is "ro" or "sk" or "cs")
        {
            _applebadge = "/images/banners/app_banner_apple_en.webp";
            _googlebadge = "/images/banners/app_banner_google_en.webp";
            _msbadge = "/images/banners/overlay_ms_banner_en.webp";
        }
        else
        {
            _applebadge = $"/images/banners/app_banner_apple_{currentUiCulture}.webp";
            _googlebadge = $"/images/banners/app_banner_google_{currentUiCulture}.webp";
            _msbadge = $"/images/banners/overlay_ms_banner_{currentUiCulture}.webp";
        }

        await base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// The closing flag is set and rendered before the awaited shutdown preparation, so the UI can
    /// show the closing state while it runs. If Application.Current is null, the application is not
    /// quit.
    /// </summary>
    private async Task QuitApplicationAsync()
    {
        _clientClosing = true;
        StateHasChanged();

        await _clientShutdownService.PrepareForExitAsync();

        Microsoft.Maui.Controls.Application.Current?.Quit();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            FetchNotifications();
            await FetchBannersAsync();

            if (_votedOnTrustpilot)
            {
                // The unlock is sent with UserHasBeenNotified already true. The result is kept
                // only when the status is 200 and the returned id is the Trustpilot achievement;
                // any other response leaves _trustpilotAchievement unchanged.
                _httpClient = ClientHelpers.GetPooledHttpClient();
                _apiClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
                var response = await _apiClient.UnlockAchievementAsync(new UnlockAchievementDto
                    { AchievementId = AchievementConstants.RateUsOnTrustpilotId, UserHasBeenNotified = true });

                if (response.StatusCode == 200 && response.Result.Id == AchievementConstants.RateUsOnTrustpilotId)
                {
                    _trustpilotAchievement = response.Result;
                }
            }
        }

        // While a tour is active, its overlays are checked on every render and the method returns
        // early, so the update prompt and queued overlays wait until the tour ends.
        if (_clientTourService.IsUserOnTour)
        {
            var currentClientTour = _clientTourService.GetCurrentClientTourStep();

            // Only steps strictly between 0 and LastStepNumber reopen the steps overlay, and never
            // while the skip confirmation is open. With LastStepNumber 10, step 3 reopens it,
            // while step 0 is left to the start overlay and step 10 to the ended overlay.
            if (!_clientTourStepsOverlay.IsVisible && !_clientTourSkipOverlay.IsVisible &&
                currentClientTour.StepNumber > 0 &&
                currentClientTour.StepNumber < _clientTourService.LastStepNumber)
            {
                await _clientTourStepsOverlay.OpenAsync();
            }

            // Step 0 is the start overlay's: a tour started elsewhere (the FAQ page) opens it here.
            if (currentClientTour.StepNumber == 0 && !_clientTourStartOverlay.IsVisible && !_clientTourSkipOverlay.IsVisible)
            {
                await _clientTourStartOverlay.OpenAsync();
            }

            // Applies the current step through JS interop again on each render during the tour.
            await _clientTourService.SetClientTourStepAsync(_jsRuntime);

            return;
        }

        // The update prompt comes before queued overlays; returning here keeps a queued overlay
        // from opening on the same render.
        if (_clientUpdateService.DisplayOverlay)
        {
            await OpenClientUpdateOverlayAsync();
            return;
        }

        var overlay = await _overlayService.GetOverlayAsync();

        if (!_clientTourService.IsUserOnTour && overlay is not null)
        {
            await overlay.OpenAsync();

            StateHasChanged();
        }
    }

    /// <summary>
    /// As an async void event handler, any exception is caught and logged here, because the raiser
    /// cannot await it. InvokeAsync moves the work onto the renderer's dispatcher, since the event
    /// can be raised from another thread.
    /// </summary>
    private async void ClientUpdateService_StateChanged(object? sender, EventArgs e)
    {
        try
        {
            await InvokeAsync(async () =>
            {
                if (_clientUpdateService.DisplayOverlay)
                {
                    await OpenClientUpdateOverlayAsync();
                }
                else
                {
                    await CloseClientUpdateOverlayAsync();
                }

                StateHasChanged();
            });
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Failed to handle client update state change.");
        }
    }

    /// <summary>
    /// Returns if the overlay is already open or the service no longer asks for it.
    /// </summary>
    private async Task OpenClientUpdateOverlayAsync()
    {
        if (_clientUpdateOverlayOpen)
        {
            return;
        }

        if (!_clientUpdateService.DisplayOverlay)
        {
            return;
        }

        // The flag is set before awaiting OpenAsync, so a second call made during the open returns
        // at the first guard.
        _clientUpdateOverlayOpen = true;
        await _clientUpdateOverlay.OpenAsync();
        StateHasChanged();
    }

    private async Task CloseClientUpdateOverlayAsync()
    {
        if (!_clientUpdateOverlayOpen)
        {
            return;
        }

        // The flag is cleared before awaiting the close, matching the order used in
        // OpenClientUpdateOverlayAsync.
        _clientUpdateOverlayOpen = false;
        await _clientUpdateOverlay.CloseAsync();
    }

    /// <summary>
    /// Runs when the user closes the update overlay. If the service still wants the prompt shown,
    /// it is moved to the drawer rather than reopened.
    /// </summary>
    private void OnClientUpdateOverlayClosed()
    {
        _clientUpdateOverlayOpen = false;

        if (!_clientUpdateService.DisplayOverlay)
        {
            return;
        }

        _clientUpdateService.MovePromptToDrawer();
    }

    /// <summary>
    /// Fixes the start overlay's progress at 3. A tour is started only when none is active, so a
    /// tour started elsewhere is not restarted here.
    /// </summary>
    private async void OnStartOverlayOpened()
    {
        _clientTourStartOverlay.SetProgress(3);

        if (!_clientTourService.IsUserOnTour)
        {
            await _clientTourService.StartClientTourAsync(_jsRuntime);
        }
    }

    /// <summary>
    /// Closes both overlays a skip can come from before opening the confirmation, so only the skip
    /// overlay is left open.
    /// </summary>
    private async Task TourSkipClicked()
    {
        await _clientTourStartOverlay.CloseAsync();
        await _clientTourStepsOverlay.CloseAsync();
        await _clientTourSkipOverlay.OpenAsync();
    }

    /// <summary>
    /// GetNextClientTourStep(true) moves one step forward from the start step. Its progress, title,
    /// text and skip visibility are copied into the steps overlay before it opens.
    /// </summary>
    private async Task TourStart()
    {
        await _clientTourStartOverlay.CloseAsync();

        var clientTourStep = _clientTourService.GetNextClientTourStep(true);
        _clientTourStepsOverlay.SetProgress(clientTourStep.StepProgress);
        _clientTourStepsOverlay.Title = clientTourStep.OverlayTitle;
        _clientTourStepsOverlay.Text = clientTourStep.OverlayText;
        _tourSkipVisible = clientTourStep.SkipVisible;
        await _clientTourStepsOverlay.OpenAsync();
    }

    /// <summary>
    /// Resumes after the user backs out of skipping, reopening the overlay that matches the current
    /// step: start for step 0, ended for the last step, the steps overlay otherwise.
    /// </summary>
    private async Task TourGoToCurrent()
    {
        var clientTourStep = _clientTourService.GetCurrentClientTourStep();

        await _clientTourSkipOverlay.CloseAsync();

        if (clientTourStep.StepNumber == 0)
        {
            await _clientTourStartOverlay.OpenAsync();
        }
        else if (clientTourStep.StepNumber == _clientTourService.LastStepNumber)
        {
            await _clientTourEndedOverlay.OpenAsync();
        }
        else
        {
            _clientTourStepsOverlay.SetProgress(clientTourStep.StepProgress);
            _clientTourStepsOverlay.Title = clientTourStep.OverlayTitle;
            _clientTourStepsOverlay.Text = clientTourStep.OverlayText;
            _tourSkipVisible = clientTourStep.SkipVisible;
            await _clientTourStepsOverlay.OpenAsync();
        }
    }

    /// <summary>
    /// Finishes the tour, then does a full reload of /home that replaces the current history entry.
    /// </summary>
    private async Task TourClose()
    {
        await _clientTourService.FinishClientTourAsync(_jsRuntime);
        await _clientTourSkipOverlay.CloseAsync();
        await _clientTourEndedOverlay.CloseAsync();

        _navigationManager.NavigateTo("/home", forceLoad: true, replace: true);
    }

    private async Task TourGoToNext()
    {
        var clientTourStep = _clientTourService.GetNextClientTourStep(true);
        // Step 5 closes the steps overlay. If 5 is below LastStepNumber, the next render's
        // OnAfterRenderAsync finds it hidden and reopens it for that step.
        if (clientTourStep.StepNumber == 5)
        {
            await _clientTourStepsOverlay.CloseAsync();
        }

        await _clientTourService.SetClientTourStepAsync(_jsRuntime);

        // On the last step the steps overlay is swapped for the ended overlay, and the finish-tour
        // achievement is unlocked. As with Trustpilot, the achievement is kept only on status 200
        // with a matching id.
        if (clientTourStep.StepNumber == _clientTourService.LastStepNumber)
        {
            await _clientTourStepsOverlay.CloseAsync();

            _httpClient = ClientHelpers.GetPooledHttpClient();
            _apiClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
            var response = await _apiClient.UnlockAchievementAsync(new UnlockAchievementDto
                { AchievementId = AchievementConstants.FinishClientTourId, UserHasBeenNotified = true });

            if (response.StatusCode == 200 && response.Result.Id == AchievementConstants.FinishClientTourId)
            {
                _clientTourAchievement = response.Result;
            }

            _clientTourEndedOverlay.SetProgress(clientTourStep.StepProgress);
            await _clientTourEndedOverlay.OpenAsync();
        }
        else
        {
            _clientTourStepsOverlay.SetProgress(clientTourStep.StepProgress);
            _clientTourStepsOverlay.Title = clientTourStep.OverlayTitle;
            _clientTourStepsOverlay.Text = clientTourStep.OverlayText;
            _tourSkipVisible = clientTourStep.SkipVisible;
        }

        // replace: true keeps the tour's page changes from adding browser history entries.
        _navigationManager.NavigateTo(clientTourStep.Url, replace: true);

        // Re-renders only when the service's dropdown state differs from the copy held here.
        if (_tourVersionDropdownExpanded != _clientTourService.IsVersionDropdownExpanded)
        {
            _tourVersionDropdownExpanded = _clientTourService.IsVersionDropdownExpanded;
            StateHasChanged();
        }
    }

    private async Task TourGoToPrevious()
    {
        var clientTourStep = _clientTourService.GetNextClientTourStep(false);

        // Moving back to step 4 closes the steps overlay, mirroring the close on step 5 when
        // moving forward.
        if (clientTourStep.StepNumber == 4)
        {
            await _clientTourStepsOverlay.CloseAsync();
        }

        await _clientTourService.SetClientTourStepAsync(_jsRuntime);
        _clientTourStepsOverlay.SetProgress(clientTourStep.StepProgress);
        _clientTourStepsOverlay.Title = clientTourStep.OverlayTitle;
        _clientTourStepsOverlay.Text = clientTourStep.OverlayText;
        _tourSkipVisible = clientTourStep.SkipVisible;

        // The step is read again after SetClientTourStepAsync. Landing on step 0 swaps the steps
        // overlay for the start overlay.
        if (_clientTourService.GetCurrentClientTourStep().StepNumber == 0)
        {
            await _clientTourStepsOverlay.CloseAsync();
            await _clientTourStartOverlay.OpenAsync();
        }

        _navigationManager.NavigateTo(clientTourStep.Url, replace: true);

        if (_tourVersionDropdownExpanded != _clientTourService.IsVersionDropdownExpanded)
        {
            _tourVersionDropdownExpanded = _clientTourService.IsVersionDropdownExpanded;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Ends the current tour before showing the start overlay again, so the restart begins with no
    /// tour active.
    /// </summary>
    private async Task TourRestart()
    {
        await _clientTourService.FinishClientTourAsync(_jsRuntime);
        await _clientTourEndedOverlay.CloseAsync();
        await _clientTourStartOverlay.OpenAsync();
    }

    /// <summary>
    /// One-shot sync after the first data update. If the profile has AutoSync on, the game crawler
    /// runs first; then installed games and missing-game requests are merged and broadcast as
    /// GamesLoadedMessage.
    /// </summary>
    private async void DataService_OnDataUpdated(object? sender, LocalDb e)
    {
        if (_syncTriggered)
        {
            return;
        }

        _syncTriggered = true;

        var loadedSettingsProfile = await _profileService.LoadAsync(true);
        if (loadedSettingsProfile.AppSettings.AutoSync)
        {
            await _gameCrawler.ExecuteAsync();
        }

        var alreadyInstalledGames = await _gameClientService.GetGamesForSearchAsync(_localizer);
        // searchGames is the same list object as alreadyInstalledGames, so AddRange appends the
        // requests to the installed-games list itself.
        var searchGames = alreadyInstalledGames;
        var missingGameRequests = await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer);
        searchGames.AddRange(missingGameRequests);

        WeakReferenceMessenger.Default.Send(new GamesLoadedMessage
        {
            GameList = searchGames
        });

        // Unsubscribing ends the one-shot. _syncTriggered also stays true, so the method does not
        // run again.
        _dataService.OnDataUpdated -= DataService_OnDataUpdated;
    }

    /// <summary>
    /// Examples: ".../home" gets the blurred image style, and with the Holiday2024 skin that skin's
    /// name plus "home" is appended. ".../pricing" with a secondary-background skin appends the
    /// skin name. ".../pricing/checkout" gets the plain color. ".../pricing/summary" gets no
    /// background, or the blurred style plus the skin name for a secondary-background skin.
    /// ".../game-explore" always gets no background.
    /// </summary>
    private void SetStyleBasedOnLocation(string location)
    {
        const string defaultBackgroundStyle = "background-with-image-and-blur";
        const string plainBackgroundStyle = "background-plain-color";
        const string noBackgroundStyle = "background-no-color";

        if (location.Contains("/home")
            || location.EndsWith("/pricing")
            || location.EndsWith("/premium")
            || location.Contains("pricing?ErrorCodeString"))
        {
            _backgroundStyle = defaultBackgroundStyle;

            // Only exact /pricing or /premium endings add the skin class. A pricing URL with
            // ErrorCodeString keeps the blurred style alone.
            if (location.EndsWith("/pricing") || location.EndsWith("/premium"))
            {
                if (SkinNameConstants.SecondaryBackgroundSkins.Contains(_selectedSkin?.InternalName ?? string.Empty))
                {
                    _backgroundStyle = $"{_backgroundStyle} {_selectedSkin?.InternalName}";
                    return;
                }
            }

            if (location.Contains("/home"))
            {
                if (_selectedSkin?.InternalName == SkinNameConstants.Holiday2024SkinInternalName)
                {
                    _backgroundStyle = $"{_backgroundStyle} {SkinNameConstants.Holiday2024SkinInternalName}home";
                    return;
                }
            }
        }
        else
        {
            if (location.Contains("/pricing") && !(location.Contains("/summary")))
            {
                _backgroundStyle = plainBackgroundStyle;

                return;
            }
            
            _backgroundStyle = noBackgroundStyle;

            if (!location.EndsWith("/game-explore"))
            {
                if (SkinNameConstants.SecondaryBackgroundSkins.Contains(_selectedSkin?.InternalName ?? string.Empty))
                {
                    _backgroundStyle = $"{defaultBackgroundStyle} {_selectedSkin?.InternalName}";
                }
            }
        }
    }

    /// <summary>
    /// Records that the companion-app overlay is open, opens it, and reports the open to Matomo.
    /// </summary>
    private async Task OpenMobileAppOverlay()
    {
        _appOverlayOpen = true;
        await _mobileAppOverlay.OpenAsync();
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryCompanionApps,
            MatomoEventConstants.EventActionOpenCompanionAppOverlay);
    }

    /// <summary>
    /// Picks the profile's skin only if it is unlocked and loads its stylesheet from
    /// /skins/tier_{TierLevel}/{name}/{name}.css, so a tier 2 skin "x" loads /skins/tier_2/x/x.css.
    /// Otherwise the profile is reset to the default skin and saved. Its sound pack also returns to
    /// Default if it belongs to a locked skin.
    /// </summary>
    private async Task LoadSelectedSkin(UserProfile? userProfile)
    {
        var userSkins = await _accountService.GetSkinsAsync();
        _selectedSkin = userSkins.FirstOrDefault(s =>
            s.InternalName == userProfile.AppSettings.SkinInternalName && s.IsUnlocked);

        if (_selectedSkin is not null)
        {
            await _jsRuntime.InvokeVoidAsync("ThemeProvider.loadSkin",
                $"/skins/tier_{_selectedSkin.TierLevel}/{_selectedSkin.InternalName}/{_selectedSkin.InternalName}.css");
        }
        else
        {
            if (userSkins.Any(s => s.ContainsSoundpack && s.Soundpack == userProfile.AppSettings.SoundPackage.GetFullName() && s.IsUnlocked != true))
            {
                userProfile.AppSettings.SoundPackage = SoundPackages.Default;
            }
            userProfile.AppSettings.SkinInternalName = SkinNameConstants.DefaultSkinInternalName;
            await _profileService.SaveAsync(userProfile);
        }

        // With no skin selected, a null name is passed, and the title bar colors come from that.
        var skinColors = SkinConstants.GetSkinTitlebarColors(_selectedSkin?.InternalName);

        WeakReferenceMessenger.Default.Send(new TitleBarUpdateMessage
        {
            SearchPlaceholderText = _localizer["layout_gamesearch_placeholder_desktop"],
            NoResultsText = _localizer["game_search_no_found_txt_1"],
            BackgroundColor = skinColors.BackgroundColor,
            IconColor = skinColors.IconColor
        });
    }

    /// <summary>
    /// forceLoad reloads the whole app at /home rather than routing inside it.
    /// </summary>
    private void OpenHome()
    {
        _navigationManager.NavigateTo("/home", forceLoad: true);
    }

    /// <summary>
    /// The background is recomputed when home or pricing is involved on either side of the change.
    /// With a secondary-background skin it is recomputed on any real change of URL.
    /// _previousLocation is read with Contains, so it must hold a string before the first event.
    /// </summary>
    private void NavigationManager_LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        var currentLocation = _navigationManager.Uri;

        if (currentLocation.Contains("/home") || _previousLocation.Contains("/home")
            || currentLocation.Contains("/pricing") || _previousLocation.Contains("/pricing"))
        {
            SetStyleBasedOnLocation(currentLocation);
            StateHasChanged();
        }
        else if (SkinNameConstants.SecondaryBackgroundSkins.Contains(_selectedSkin?.InternalName ?? string.Empty) &&
                 currentLocation != _previousLocation)
        {
            SetStyleBasedOnLocation(currentLocation);
            StateHasChanged();
        }

        // Updated on every event, including ones that did not change the style.
        _previousLocation = currentLocation;
    }

    /// <summary>
    /// Outside the tour, any unlocked achievement not yet marked as notified opens the achievement
    /// overlay. A null achievement list counts as none, because of the comparison with true. The
    /// title bar and banners are refreshed either way.
    /// </summary>
    private async void AuthProvider_OnUserUpdated(object? source, UserDto user)
    {
        if (!_clientTourService.IsUserOnTour)
        {
            if (user.UnlockedAchievements?.Where(ua => !ua.HasBeenNotified).Any() == true)
            {
                await _achievementUnlockedOverlay.OpenAsync();
            }
        }

        var skinColors = SkinConstants.GetSkinTitlebarColors(_selectedSkin?.InternalName);

        WeakReferenceMessenger.Default.Send(new TitleBarUpdateMessage
        {
            SearchPlaceholderText = _localizer["layout_gamesearch_placeholder_desktop"],
            NoResultsText = _localizer["game_search_no_found_txt_1"],
            BackgroundColor = skinColors.BackgroundColor,
            IconColor = skinColors.IconColor
        });

        await FetchBannersAsync();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// A changed user stamp runs the same code as LogoutOverlayOkBtn.
    /// </summary>
    private void AuthProvider_OnUserStampChanged(object source)
    {
        LogoutOverlayOkBtn();
    }

    /// <summary>
    /// Both servers raise this handler, and the sender's type decides which state returns to
    /// Default. Any other sender changes no state but still triggers a re-render.
    /// </summary>
    private async void AppConnection_AppDisconnected(object? sender, EventArgs e)
    {
        switch (sender)
        {
            case AppServer:
                _mobileConnectionState = CompanionAppConnectionStates.Default;
                break;
            case OverlayServer:
                _overlayConnectionState = CompanionAppConnectionStates.Default;
                break;
        }

        await InvokeAsync(StateHasChanged);
    }

}
