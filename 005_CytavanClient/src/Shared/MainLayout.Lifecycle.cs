using CommunityToolkit.Mvvm.Messaging;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Shared;

/// <summary>
/// The layout's start: everything DisposeAsync takes down is set up here (messages, navigation, companion app and
/// overlay servers, user and game events, the update state, the notification hub), then the skin and the
/// overlays the shell may open.
/// </summary>
public partial class MainLayout
{
    /// <summary>Sends the companion app its games and the started game from the first injection on.</summary>
    [Inject] private CompanionAppService _companionAppService { init; get; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        MauiNavigatorService.SetNavigationManager(_navigationManager);
        WeakReferenceMessenger.Default.Register<NavigationMessage>(this, OnNavigationRequested);
        WeakReferenceMessenger.Default.Register<ClosingRequestedMessage>(this, OnClosingRequested);
        _navigationManager.LocationChanged += NavigationManager_LocationChanged;

        _appConnectionServer.TrustedDeviceUpdated += AppConnection_TrustedDeviceUpdated;
        _appConnectionServer.VerificationMessageReceived += AppConnection_VerificationMessageReceived;
        _appConnectionServer.AppConnected += AppConnection_AppConnected;
        _appConnectionServer.AppDisconnected += AppConnection_AppDisconnected;
        _appConnectionServer.GameStatusReceived += AppConnection_GameStatusReceived;
        _appConnectionServer.CheatStatusReceived += App_CheatStatusReceived;
        _appConnectionServer.CheatValueReceived += App_CheatValueReceived;
        _overlayConnectionServer.OverlayConnected += AppConnection_AppConnected;
        _overlayConnectionServer.OverlayDisconnected += AppConnection_AppDisconnected;
        _overlayConnectionServer.GameStatusReceived += AppConnection_GameStatusReceived;
        _overlayConnectionServer.CheatStatusReceived += App_CheatStatusReceived;
        _overlayConnectionServer.CheatValueReceived += App_CheatValueReceived;
        _authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;
        _authProvider.OnUserStampChanged += AuthProvider_OnUserStampChanged;
        _activeGameService.OnGameStartStop += ActiveGame_OnGameStartStop;
        _clientUpdateService.StateChanged += ClientUpdateService_StateChanged;

        ActiveGame = _activeGameService.ActiveGameTile;
        _previousLocation = _location = _navigationManager.Uri;

        // Both servers ignore a second start, so a reload of the layout keeps the running ones.
        var localDb = await _dataService.LoadAsync();
        _appConnectionServer.Start(localDb.LastTrustedAppDevice);
        _overlayConnectionServer.Start();

        await LoadSelectedSkin(await _profileService.LoadAsync(true));
        SetStyleBasedOnLocation(_location);

        InstantiateHubConnection();
        _hubConnection.Closed += HubConnection_Closed;
        await ConnectToNotificationsHub();
    }

    /// <summary>The layout gets new parameters on every navigation, so this keeps the address the markup reads current.</summary>
    protected override void OnParametersSet() => _location = _navigationManager.Uri;

    /// <summary>The overlays are registered once their references are captured by the first render.</summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
            ServeTheOverlays();
    }

    /// <summary>Loads the user's notifications; unseen ones light the home icon's badge. Failures are logged.</summary>
    private async void FetchNotifications()
    {
        try
        {
            _httpClient = ClientHelpers.GetPooledHttpClient();
            _apiClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
            var result = await _apiClient.ListNotificationsAsync();
            _notifications = result.Result.OrderByDescending(n => n.IsSticky).ThenByDescending(n => n.Date).ToList();

            var profile = await _profileService.LoadAsync(true);
            _newNotificationsCount = _notifications.Count(n => !profile.NotificationsSeen.Contains(n.Id));

            NotificationsUpdated?.Invoke(this, EventArgs.Empty);
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to fetch notifications.");
        }
    }
}
