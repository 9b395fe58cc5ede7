/*
 * Home page component that fills a game carousel and a notification drawer. On initialization the
 * carousel falls back from last-played games to installed games to a fixed set of featured games,
 * changing its header text at each step. After the first render it loads the stored profile, marks
 * the client tour as done when the matching achievement is unlocked, and starts a background
 * SignalR connection. That connection fetches notifications, buckets them by age and counts the
 * ones not yet recorded as seen. Disposal tears the connection down, and nulling it also stops the
 * background retry loop.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using System.Security.Claims;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.Notifications;
using Cytavan.Models.User;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home;

public partial class HomeArchived : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Buckets are created lazily, so their order follows the order in which each period first
    /// appears in the notifications from the hub.
    /// </summary>
    private readonly List<NotificationGroupModel> _notificationGroups = [];

    private List<GameTileClientDto> _games = [];

    private List<NotificationDto> _notifications = [];

    private CytavanOverlay? _syncGamesOverlay;
    private CytavanOverlay? _syncGamesResultOverlay;

    private RateUsOnTrustpilotOverlay? _rateUsOnTrustpilotOverlay;

    private bool _drawerOpen;
    private bool _showNavLink;
    private bool _isSyncingGames;
    /// <summary>
    /// Three slides of four tiles give twelve slots, the same count requested for featured games.
    /// </summary>
    private const int GameSlides = 3;
    private const int GameCountPerSlide = 4;
    private GameCrawlResultDto? _gameCrawlResult;
    /// <summary>
    /// Count of notifications first seen in this session; it drives the badge through
    /// _displayNotification and is cleared when the drawer opens.
    /// </summary>
    private int _newNotifications;

    private string? _selectedSkin;

    public HubConnection? HubConnection;

    /// <summary>
    /// Localization key for the carousel header; it is replaced whenever the game list falls back
    /// to another source.
    /// </summary>
    private string _carouselText = "welcome_last_played_lbl_text";

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    private bool _displayNotification => _newNotifications > 0;

    #region Dependency Injections

    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private IGameClientService _gameService { get; init; } = null!;
    [Inject] private GameCrawler _gameCrawler { get; init; } = null!;
    [Inject] private UserProfileStorageService _profileService { get; init; } = null!;
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = null!;
    [Inject] private ClientTourService _clientTourService { get; init; } = null!;
    [Inject] private ILogger<HomeArchived> _logger { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    [Inject] private IPaymentService _paymentService { get; init; } = null!;
    #endregion
    
    public async ValueTask DisposeAsync()
    {
        if (HubConnection is not null) await HubConnection.DisposeAsync();

        // Nulling the field makes the background connect loop and its null check give up if
        // disposal happens mid-connect.
        HubConnection = null;
        GC.SuppressFinalize(this);
    }

    protected override async Task OnInitializedAsync()
    {
        // Each fallback runs only when the previous source returned no games, and only the
        // featured list shows the navigation link.
        _games = await _gameService.GetLastPlayedGamesAsync();

        if (_games.Count == 0)
        {
            _games = await _gameService.GetInstalledGamesAsync();
            _carouselText = "first_start_installed_games_hearder_text";

            if (_games.Count == 0)
            {
                _games = await _gameService.GetHomeGamesAsync(12);
                _carouselText = "general_featured_games_lbl";
                _showNavLink = true;
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Runs only once, because it needs the profile storage after rendering.
            var profile = await _profileService.LoadAsync(true);
            
            _selectedSkin = profile.AppSettings.SkinInternalName;

            if (profile.DontShowClientTour is false)
            {
                // The ! assumes the cascaded user is present by the first render; a null
                // achievement list counts as not unlocked.
                var hasFinishClientTourAchievement = CurrentUser!.UnlockedAchievements?.Where(ua => ua.Id == AchievementConstants.FinishClientTourId)
                    .ToList()
                    .Any() ?? false;

                if (hasFinishClientTourAchievement)
                {
                    // This only ever switches the tour off; it is never switched back on here.
                    profile.DontShowClientTour = true;
                }
            }
            
            // Fire-and-forget, so the profile save and re-render below do not wait for
            // notifications.
            GetNotifications();
            
            await _profileService.SaveAsync(profile);
            
            StateHasChanged();
        }

        // Runs after every render, not only the first, so the tour step and pricing request repeat
        // on each re-render.
        if (_clientTourService.IsUserOnTour)
        {
            await _clientTourService.SetClientTourStepAsync(_jsRuntime);
        }

        await _paymentService.GetSkinsPricingOverviewAsync();
    }

    private void GetNotifications()
    {
        // Runs off the render thread, which is why the final UI update is marshalled back through
        // InvokeAsync.
        _ = Task.Run(async () =>
        {
            var balancedUri = new Uri(GlobalConfigs.NotificationHubUri);

            HubConnection = new HubConnectionBuilder()
                .WithUrl(balancedUri, options =>
                {
                    options.AccessTokenProvider = TokenFactory;
                    options.Headers.Add("Accept-Language", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                })
                .AddMessagePackProtocol()
                .Build();

            // The delay doubles after every attempt while it is below 5000 ms: attempts follow
            // waits of 100, 200, 400, 800, 1600 and 3200 ms, so there are at most six attempts and
            // about 6.3 s of waiting. One wait still follows a successful start.
            var totalRetryTime = 5000;
            var delayTime = 100;

            while (HubConnection is not null && HubConnection.State != HubConnectionState.Connected && delayTime < totalRetryTime)
            {
                try
                {
                    await HubConnection.StartAsync();
                }
                catch (Exception e)
                {
                    _logger.LogError("Error while connecting to the hub: {Message}", e.Message);
                }

                await Task.Delay(delayTime);

                delayTime += delayTime;
            }

            if (HubConnection is null)
            {
                return;
            }

            // A connection that is neither connected nor connecting after the retries is left
            // without fetching notifications.
            if (HubConnection.State is not (HubConnectionState.Connected or HubConnectionState.Connecting))
            {
                return;
            }

            var notificationDtos = await HubConnection.InvokeAsync<List<NotificationDto>>(NotificationConstants.Methods.GetNotifications);

            _notifications = notificationDtos;
            
            // Loaded separately from the profile in OnAfterRenderAsync and saved after every
            // notification ID is added.
            var profile = await _profileService.LoadAsync(true);
            
            foreach (var notification in _notifications)
            {
                // Each ID is recorded once, so a notification counts as new only the first time it
                // arrives across sessions.
                if (profile.NotificationsSeen.Contains(notification.Id) is false)
                {
                    profile.NotificationsSeen.Add(notification.Id);
                    _newNotifications++;
                }

                // Sticky wins over age. Otherwise the age in days decides: 0.5 days goes to Today,
                // 3 days to ThisWeek, and anything 7 days or older, however old, goes to
                // ThisMonth. A date in the future gives a negative age and lands in Today.
                if (notification.IsSticky)
                {
                    if (_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.Sticky) is false)
                    {
                        _notificationGroups.Add(new NotificationGroupModel
                        {
                            NotificationPeriod = NotificationPeriod.Sticky
                        });
                    }

                    _notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.Sticky)
                        .Notifications.Add(notification);
                }
                else if ((DateTime.UtcNow - notification.Date).TotalDays < 1)
                {
                    if (_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.Today) is false)
                    {
                        _notificationGroups.Add(new NotificationGroupModel
                        {
                            NotificationPeriod = NotificationPeriod.Today
                        });
                    }

                    _notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.Today)
                        .Notifications.Add(notification);
                }
                else if ((DateTime.UtcNow - notification.Date).TotalDays < 7)
                {
                    if (_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.ThisWeek) is false)
                    {
                        _notificationGroups.Add(new NotificationGroupModel
                        {
                            NotificationPeriod = NotificationPeriod.ThisWeek
                        });
                    }

                    _notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.ThisWeek)
                        .Notifications.Add(notification);
                }
                else
                {
                    if (_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.ThisMonth) is false)
                    {
                        _notificationGroups.Add(new NotificationGroupModel
                        {
                            NotificationPeriod = NotificationPeriod.ThisMonth
                        });
                    }

                    _notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.ThisMonth)
                        .Notifications.Add(notification);
                }
            }

            await _profileService.SaveAsync(profile);

            await InvokeAsync(StateHasChanged);
        });
    }

    /// <summary>
    /// Called by the hub client whenever it needs an access token; it reads the "token" claim from
    /// the current authentication state and returns an empty string when that claim is absent.
    /// </summary>
    private async Task<string> TokenFactory()
    {
        var authState = await _authProvider.GetAuthenticationStateAsync();

        var getTokenClaim = authState.User.Claims.FirstOrDefault(c => c.Type == "token");

        return getTokenClaim?.Value ?? string.Empty;
    }
    private async Task ShowSyncGamesOverlay()
    {
        // Closes the result overlay first so the two sync overlays are never open together.
        await _syncGamesResultOverlay!.CloseAsync();
        await _syncGamesOverlay!.OpenAsync();
    }

    private async Task SyncInstalledGames()
    {
        _isSyncingGames = true;

        // Re-renders before the crawl is awaited so the busy state shows while it runs.
        StateHasChanged();

        _gameCrawlResult = await _gameCrawler.ExecuteAsync();

        _isSyncingGames = false;

        // Sends an analytics event whose value is the number of game IDs the crawl found.
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionSyncGames, null, _gameCrawlResult.FoundGameIds.Count);

        await _syncGamesOverlay!.CloseAsync();
        await _syncGamesResultOverlay!.OpenAsync();
    }

    /// <summary>
    /// Returns up to four tiles for a slide. When a later page is only partly filled, it shows the
    /// last four games instead, so the slide stays full. With 10 games, page 2 would hold only 2,
    /// so games 6 to 9 are returned. Page 0 is never padded, and a list of fewer than four games
    /// returns them all.
    /// </summary>
    private List<GameTileClientDto> GetGamesToDisplay(int pageNumber)
    {
        var gameCount = _games.Skip(pageNumber * GameCountPerSlide).Take(GameCountPerSlide).Count();

        var games = pageNumber != 0 && gameCount < GameCountPerSlide ? _games.TakeLast(GameCountPerSlide).ToList() : _games.Skip(pageNumber * GameCountPerSlide).Take(GameCountPerSlide).ToList();

        return games;
    }

    private void ResetDrawer(bool isOpen)
    {
        _drawerOpen = isOpen;

        // Opening the drawer counts as seeing the new notifications; closing it keeps the count at
        // zero.
        if (isOpen)
        {
            _newNotifications = 0;
        }
    }
}
