/*
 * Renders the client home page. On the left it shows a banner carousel and a "my games" grid; on
 * the right it shows a drawer that can be fully open or collapsed to icons. The grid can show
 * installed or favorite games, sorted by last played or by title. The drawer open flag, sort and
 * filter are restored from local app settings and written back whenever the user changes them.
 * Layout and service events update notifications, banners and the update prompt, and each handler
 * re-renders through InvokeAsync. Banner rotation runs as a background loop that starts once two
 * or more banners are visible and is cancelled in Dispose.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Extensions;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.Models.Banners;
using Cytavan.Models.Enums;
using Cytavan.Models.Notifications;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Data.Components.Home;

/// <summary>
/// Implements IDisposable so that Dispose can detach the handlers this component attaches to the
/// layout, the auth provider and the update service, and stop the banner rotation loop. Without
/// this, those longer-lived objects would keep calling into a component that has been removed.
/// </summary>
public class HomeComponent : ComponentBase, IDisposable
{
    /// <summary>
    /// Attribute added to every element and inline markup fragment so that the scoped stylesheet
    /// rules match them. The literal markup strings further down repeat the same attribute text. If
    /// this value changes, those strings must change with it.
    /// </summary>
    private const string CssScope = "b-v2unzhq0yn";

    /// <summary>
    /// Services come from dependency injection and are set once through init accessors. Every
    /// method below uses them without null checks.
    /// </summary>
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private ILogger<HomeComponent> _logger { get; init; }
    [Inject] private IGameClientService _gameService { get; init; }
    [Inject] private UserProfileStorageService _profileService { get; init; }
    [Inject] private SimpleStorageService<LocalAppSettings> _localAppSettingsService { get; init; }
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; }
    [Inject] private ClientTourService _clientTourService { get; init; }
    [Inject] private IJSRuntime _jsRuntime { get; init; }
    [Inject] private IPaymentService _paymentService { get; init; }
    [Inject] private CytavanApiUserClient _apiUserClient { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }
    [Inject] private GameCrawler _gameCrawler { get; init; }
    [Inject] private ClientUpdateService _clientUpdateService { get; init; }

    /// <summary>
    /// Cascaded layout that supplies notifications and banners and raises events when they change.
    /// OnInitializedAsync and Dispose dereference it directly, so the component only works inside
    /// that layout.
    /// </summary>
    [CascadingParameter(Name = "Layout")]
    private Shared.MainLayout _layout { get; init; }

    /// <summary>
    /// Cascaded signed-in user, replaced in AuthProvider_OnUserUpdated. Rendering, BannersUpdated
    /// and _emailNotConfirmed read it without a null check, so it must be present before the page
    /// builds its content.
    /// </summary>
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; }

    /// <summary>
    /// Controls the warning entry in both the open and collapsed drawer; clicking that entry opens
    /// the verification reminder overlay.
    /// </summary>
    private bool _emailNotConfirmed => !CurrentUser.EmailConfirmed;

    /// <summary>
    /// True only when the voucher list exists and holds at least one voucher with a non-blank code
    /// and an end date. The "== true" comparison turns a null list into false. NotificationsUpdated
    /// uses the same test.
    /// </summary>
    private bool _voucherAvailable
        => CurrentUser.Vouchers?.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue) == true;

    /// <summary>
    /// Game lists from the game service, refreshed by LoadMyGamesAsync. The display order is
    /// computed from them on demand and never stored.
    /// </summary>
    private List<GameTileClientDto> _lastPlayedGames = new();
    private List<GameTileClientDto> _installedGames = new();
    /// <summary>
    /// Installed games sorted by descending Id. The last-played ordering appends these after the
    /// installed games that also appear in the last-played list.
    /// </summary>
    private List<GameTileClientDto> _installedGamesLastPlayedFallback = new();
    private List<GameTileClientDto> _favoriteGames = new();
    /// <summary>
    /// Totals taken from the full lists before the display list is cut to HomeMyGamesMaxCount. The
    /// count link shows them, so they can be larger than the number of visible cards.
    /// </summary>
    private int _installedGamesTotalCount;
    private int _favoriteGamesTotalCount;
    /// <summary>
    /// Each entry pairs a label (Item1) with a game id (Item2). The drawer shows the label as a
    /// button and navigates with the id.
    /// </summary>
    private List<(string, long)> _freeCheatsGamesList = new();
    /// <summary>
    /// Overlay references filled by AddComponentReferenceCapture during rendering. They stay null
    /// until the page has rendered its content, which happens only after the skin is loaded.
    /// </summary>
    private Overlays.RateUsOnTrustpilotOverlay _rateUsOnTrustpilotOverlay;
    private VerifyEmailOverlay _verifyEmailReminderOverlay;
    private VerifyEmailSuccessOverlay _emailVerifyOverlaySuccess;
    private List<NotificationDto> _notifications = new();
    private List<BannerDto> _banners = new();
    /// <summary>
    /// Number of notifications first marked as seen while the drawer was closed. It grows across
    /// events, is shown as a badge on the collapsed drawer, and is reset to zero when the drawer
    /// opens.
    /// </summary>
    private int _newNotifications = 0;
    /// <summary>
    /// Index into _banners. BannersUpdated clamps it and the next/previous methods wrap it, so it
    /// stays valid whenever the list is non-empty.
    /// </summary>
    private int _selectedBannerIndex = 0;
    private static readonly TimeSpan BannerAutoRotateInterval = TimeSpan.FromSeconds(5);
    /// <summary>
    /// A non-null value means the rotation loop has been started. StartBannerAutoRotate checks this
    /// to avoid launching a second loop, and Dispose cancels through it.
    /// </summary>
    private CancellationTokenSource _bannerAutoRotateCancellationTokenSource;
    /// <summary>
    /// Set by the carousel's mouse enter and leave handlers. The rotation loop skips its ticks
    /// while this is true.
    /// </summary>
    private bool _isBannerCarouselHovered = false;
    /// <summary>
    /// 1 after a forward move and -1 after a backward move. GetBannerSlideClass reads it to pick
    /// the animation class. Clicking an indicator leaves it unchanged.
    /// </summary>
    private int _bannerSlideDirection = 1;

    /// <summary>
    /// Throws when _banners is empty. It is only read inside BuildBannerCarousel, which
    /// BuildRenderTree calls only when at least one banner exists.
    /// </summary>
    private BannerDto _currentBanner => _banners[_selectedBannerIndex];
    /// <summary>
    /// User Config
    /// </summary>
    private string _selectedSkin { get; set; }
    private bool _drawerOpen { get; set; } = false;
    /// <summary>
    /// Defaults that apply until OnInitializedAsync restores the stored values.
    /// </summary>
    private HomeMyGamesSort _myGamesSort = HomeMyGamesSort.LastPlayed;
    private HomeMyGamesFilter _myGamesFilter = HomeMyGamesFilter.InstalledGames;
    /// <summary>
    /// Recomputed and re-sorted on every read. BuildMyGamesSection reads it once per render into a
    /// local variable.
    /// </summary>
    private IReadOnlyList<GameTileClientDto> _myGamesToDisplay => GetMyGamesToDisplay();
    private bool _isShowingFavoriteGames => _myGamesFilter == HomeMyGamesFilter.FavoriteGames;
    /// <summary>
    /// The count shown next to the "show all" link follows the active filter.
    /// </summary>
    private int _myGamesCurrentFilterTotalCount => _isShowingFavoriteGames
        ? _favoriteGamesTotalCount
        : _installedGamesTotalCount;
    /// <summary>
    /// The link target follows the active filter as well: the favorites page, or its
    /// installed-games subpage.
    /// </summary>
    private string _myGamesCountLinkHref => _isShowingFavoriteGames ? "/favorites" : "/favorites/installed-games";
    /// <summary>
    /// The localization keys and icon class for the empty grid switch with the filter, so both
    /// empty states share one block of markup.
    /// </summary>
    private string _myGamesEmptyStateHeaderKey => _isShowingFavoriteGames
        ? "client_favorites_none_header"
        : "client_installed_none_header";
    private string _myGamesEmptyStateDescriptionKey => _isShowingFavoriteGames
        ? "no_favorite_game_text"
        : "no_installed_game_text";
    private string _myGamesEmptyStateIconClass => _isShowingFavoriteGames
        ? "favorites-games"
        : "installed-games";
    /// <summary>
    /// True while SyncInstalledGames runs. It disables the sync button in the empty installed-games
    /// state.
    /// </summary>
    private bool _isSyncingGames = false;

    /// <summary>
    /// Detaches each handler attached in OnInitializedAsync. It then cancels the rotation loop,
    /// which ends on the OperationCanceledException thrown from its timer wait, and disposes the
    /// token source.
    /// </summary>
    public void Dispose()
    {
        _authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
        _layout.NotificationsUpdated -= NotificationsUpdated;
        _layout.BannersUpdated -= BannersUpdated;
        _clientUpdateService.StateChanged -= ClientUpdateService_StateChanged;
        _bannerAutoRotateCancellationTokenSource?.Cancel();
        _bannerAutoRotateCancellationTokenSource?.Dispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Attaches the event handlers first, then restores drawer, sort and filter from local
    /// settings, then loads games. That order matters: LoadMyGamesAsync fetches favorites only if
    /// the restored filter already says favorites.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _layout.NotificationsUpdated += NotificationsUpdated;
        _layout.BannersUpdated += BannersUpdated;
        // Removing before adding keeps at most one subscription of this handler from this
        // instance.
        _clientUpdateService.StateChanged -= ClientUpdateService_StateChanged;
        _clientUpdateService.StateChanged += ClientUpdateService_StateChanged;
        _authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;
        var localSettings = await _localAppSettingsService.LoadAsync();
        _drawerOpen = localSettings.HomeDrawerOpen;
        _myGamesSort = localSettings.HomeMyGamesSort;
        _myGamesFilter = localSettings.HomeMyGamesFilter;

        // Must run after _myGamesFilter is restored above; otherwise a stored favorites filter
        // would start with an empty favorites list.
        await LoadMyGamesAsync();
        // The free-cheats list is loaded once per component instance and is not refreshed by any
        // handler here.
        _freeCheatsGamesList = await _gameService.GetFreeCheatsGamesAsync();
    }

    /// <summary>
    /// On the first render it loads the skin name, which gates all page content, and re-reads the
    /// drawer, sort and filter settings. It then runs both layout handlers directly and requests a
    /// render. The tour step and pricing calls run after every render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            UserProfile profile = await _profileService.LoadAsync();
            var settings = await _localAppSettingsService.LoadAsync();
            // Until this is set, BuildRenderTree emits only the outer container. The
            // StateHasChanged call below produces the first render with real content.
            _selectedSkin = profile.AppSettings.SkinInternalName;
            _drawerOpen = settings.HomeDrawerOpen;
            _myGamesSort = settings.HomeMyGamesSort;
            _myGamesFilter = settings.HomeMyGamesFilter;
            // Runs the handlers directly so that notifications and banners the layout already
            // holds show without waiting for its next event. NotificationsUpdated is async void,
            // so this call returns at its first await and is not awaited.
            NotificationsUpdated(this, EventArgs.Empty);
            BannersUpdated(this, EventArgs.Empty);
            StateHasChanged();
        }

        // Guided tours for users.
        if (_clientTourService.IsUserOnTour)
        {
            // Runs after every render, not only the first, for as long as the tour service reports
            // an active tour.
            await _clientTourService.SetClientTourStepAsync(_jsRuntime);
        }

        await _paymentService.GetSkinsPricingOverviewAsync();
    }

    /// <summary>
    /// If user data such as AppSettings changed.
    /// </summary>
    private void AuthProvider_OnUserUpdated(object source, UserDto user)
    {
        // Swapping the user changes the voucher and email-confirmation checks and the achievements
        // header at the next render. This handler does not request that render itself.
        CurrentUser = user;
    }

    /// <summary>
    /// Marks each layout notification id as seen in the stored profile. While the drawer is closed,
    /// it also counts newly seen ones for the badge. The list is then stored sorted and the profile
    /// saved. If the layout list is empty, the earlier _notifications stays as it was and only a
    /// render happens. Example: with A already seen and B, C new, the badge grows by 2 when the
    /// drawer is closed and by 0 when it is open.
    /// </summary>
    private async void NotificationsUpdated(object sender, EventArgs e)
    {
        var notifications = _layout.GetNotifications();
        if (notifications.Count > 0)
        {
            var localSettings = await _profileService.LoadAsync();
            foreach (var notification in notifications)
            {
                if (!localSettings.NotificationsSeen.Contains(notification.Id))
                {
                    localSettings.NotificationsSeen.Add(notification.Id);

                    if (!_drawerOpen)
                    {
                        // The count is never reduced here. Only opening the drawer through
                        // SetDrawerOpenAsync resets it.
                        _newNotifications++;
                    }
                }
            }

            // Same voucher test as _voucherAvailable, but null-safe on CurrentUser. It records the
            // runtime voucher notification id as seen once, and a duplicate is never added.
            if (CurrentUser?.Vouchers?.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue) == true
                && !localSettings.NotificationsSeen.Contains(NotificationConstants.RuntimeVoucherNotificationId))
            {
                localSettings.NotificationsSeen.Add(NotificationConstants.RuntimeVoucherNotificationId);
            }

            // Sticky notifications come first because descending order on a bool puts true before
            // false. Within each group, newer dates come first. Example: non-sticky Mar 5, sticky
            // Jan 1 and non-sticky Mar 9 become Jan 1, Mar 9, Mar 5.
            _notifications = [.. notifications
                .OrderByDescending(n => n.IsSticky)
                .ThenByDescending(n => n.Date)];
            // Saving the updated seen set means later events and sessions do not count the same
            // ids again.
            await _profileService.SaveAsync(localSettings);
        }

        // Needed to update when there are new notifications.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Re-renders through InvokeAsync because the update service may raise this event outside the
    /// renderer's context. The drawer's restart prompt depends on that service's
    /// DisplayDrawerPrompt.
    /// </summary>
    private async void ClientUpdateService_StateChanged(object sender, EventArgs e)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Picks the base sequence (favorites as stored, or installed games in last-played order) and
    /// applies the chosen sort. It then keeps at most HomeMyGamesMaxCount items. Title sorts ignore
    /// case under the current culture, so names "b", "A", "c" sort ascending as A, b, c.
    /// </summary>
    private IReadOnlyList<GameTileClientDto> GetMyGamesToDisplay()
    {
        IEnumerable<GameTileClientDto> orderedGames = _isShowingFavoriteGames
            ? _favoriteGames
            : GetInstalledGamesOrderedByLastPlayed();

        // The default arm covers LastPlayed and any other enum value. For favorites it replaces
        // the base with the last-played ordering of favorites; installed games already arrive in
        // that order.
        orderedGames = _myGamesSort switch
        {
            HomeMyGamesSort.TitleAscending => orderedGames.OrderBy(g => g.Name, StringComparer.CurrentCultureIgnoreCase),
            HomeMyGamesSort.TitleDescending => orderedGames.OrderByDescending(g => g.Name,
                StringComparer.CurrentCultureIgnoreCase),
            _ => _isShowingFavoriteGames
                ? GetFavoriteGamesOrderedByLastPlayed()
                : orderedGames
        };

        // Copying into a list runs the lazy iterators once per call and returns a stable
        // collection for the render loop.
        var result = new List<GameTileClientDto>();
        result.AddRange(orderedGames.Take(HomeConstants.HomeMyGamesMaxCount));

        return result;
    }

    /// <summary>
    /// Lazy iterator. It first yields last-played games that are installed, in last-played order,
    /// then the remaining installed games by descending Id. Example: installed {1, 2, 3} and last
    /// played [3, 9, 1] give 3 and 1, then the fallback [3, 2, 1] minus {3, 1} gives 2, for a
    /// result of 3, 1, 2. The first part yields the objects from the last-played list.
    /// </summary>
    private IEnumerable<GameTileClientDto> GetInstalledGamesOrderedByLastPlayed()
    {
        var installedGameIds = _installedGames
            .Select(g => g.Id)
            .ToHashSet();

        // Filled while the first loop yields. Because the iterator is lazy, the second loop runs
        // only after all earlier ids are recorded, so no game appears twice. When Take stops
        // early, the second loop may never run.
        var lastPlayedGameIds = new HashSet<long>();
        foreach (var game in _lastPlayedGames.Where(g => installedGameIds.Contains(g.Id)))
        {
            lastPlayedGameIds.Add(game.Id);
            yield return game;
        }

        foreach (var game in _installedGamesLastPlayedFallback.Where(g => !lastPlayedGameIds.Contains(g.Id)))
        {
            yield return game;
        }
    }

    /// <summary>
    /// Same two-phase order as the installed version, with favorites. Favorites that are not in the
    /// last-played list follow in descending Id order, sorted here instead of through a precomputed
    /// fallback list.
    /// </summary>
    private IEnumerable<GameTileClientDto> GetFavoriteGamesOrderedByLastPlayed()
    {
        var favoriteGameIds = _favoriteGames
            .Select(g => g.Id)
            .ToHashSet();

        var lastPlayedGameIds = new HashSet<long>();
        foreach (var game in _lastPlayedGames.Where(g => favoriteGameIds.Contains(g.Id)))
        {
            lastPlayedGameIds.Add(game.Id);
            yield return game;
        }

        foreach (var game in _favoriteGames.Where(g => !lastPlayedGameIds.Contains(g.Id))
                     .OrderByDescending(g => g.Id))
        {
            yield return game;
        }
    }

    /// <summary>
    /// Refreshes last-played and installed games, their count and the Id-ordered fallback.
    /// Favorites are fetched only while the favorites filter is active; otherwise
    /// SetMyGamesFilterAsync fetches them on switching. Their count is only shown under that
    /// filter.
    /// </summary>
    private async Task LoadMyGamesAsync()
    {
        _lastPlayedGames = await _gameService.GetLastPlayedGamesAsync();
        _installedGames = await _gameService.GetInstalledGamesAsync();
        _installedGamesTotalCount = _installedGames.Count;
        _installedGamesLastPlayedFallback = _installedGames.OrderByDescending(g => g.Id).ToList();

        if (_isShowingFavoriteGames)
        {
            await LoadFavoriteGamesAsync();
        }
    }

    /// <summary>
    /// The total is taken from the full fetched list, before GetMyGamesToDisplay applies its limit.
    /// </summary>
    private async Task LoadFavoriteGamesAsync()
    {
        var favoriteGames = await _gameService.GetFavoriteGameTilesAsync();
        _favoriteGamesTotalCount = favoriteGames.Count;
        _favoriteGames = favoriteGames;
    }

    /// <summary>
    /// Label of the filter toggle button.
    /// </summary>
    private string GetMyGamesFilterLabel(HomeMyGamesFilter filter)
        => _localizer[filter.GetFullName()];

    /// <summary>
    /// Returns "my-games-filter-chip" alone, or followed by " my-games-filter-chip--selected" when
    /// the given filter is the active one.
    /// </summary>
    private string GetMyGamesFilterButtonClass(HomeMyGamesFilter filter)
        => $"my-games-filter-chip{(_myGamesFilter == filter ? " my-games-filter-chip--selected" : string.Empty)}";

    /// <summary>
    /// Same class scheme for the sort buttons, compared against the active sort.
    /// </summary>
    private string GetMyGamesSortButtonClass(HomeMyGamesSort sort)
        => $"my-games-filter-chip{(_myGamesSort == sort ? " my-games-filter-chip--selected" : string.Empty)}";

    /// <summary>
    /// Reached from the warning entry in either drawer state. BuildRenderTree passes
    /// TriggerVerificationEmail to this overlay as its callback.
    /// </summary>
    private async Task OpenVerifyEmailReminderOverlay()
    {
        await _verifyEmailReminderOverlay.OpenAsync();
    }

    /// <summary>
    /// Callback from the reminder overlay. It requests a new verification email, closes the
    /// reminder and opens the success overlay, in that order. It does nothing while the reminder
    /// reference has not been captured yet.
    /// </summary>
    private async Task TriggerVerificationEmail()
    {
        if (_verifyEmailReminderOverlay is not null)
        {
            //Rest call - trigger valdiation email
            await _apiUserClient.ResendVerificationEmailAsync();
            await _verifyEmailReminderOverlay.CloseAsync();
            await _emailVerifyOverlaySuccess.OpenAsync();
        }
    }

    /// <summary>
    /// Reached from the rating icon in the open drawer, which has no href. It does nothing until
    /// the overlay reference exists.
    /// </summary>
    private async Task OnTruspilotClick()
    {
        if (_rateUsOnTrustpilotOverlay is not null)
        {
            await _rateUsOnTrustpilotOverlay.OpenAsync();
        }
    }

    /// <summary>
    /// Used by both voucher entries. It navigates to the profile settings URL built with the
    /// "premium" tab key.
    /// </summary>
    private void GoToPremiumTab()
    {
        var url = ClientConstants.GetProfileSettingsUrl("premium");
        _navigationManager.NavigateTo(url);
    }

    /// <summary>
    /// Updates the flag before any await, so the next render already shows the new state. Opening
    /// clears the new-notification badge. The setting is saved with a load-modify-save so other
    /// stored fields keep their values, and the drawer state is reported as an analytics custom
    /// dimension.
    /// </summary>
    private async Task SetDrawerOpenAsync(bool isOpen)
    {
        _drawerOpen = isOpen;
        if (isOpen)
        {
            _newNotifications = 0;
        }

        var localSettings = await _localAppSettingsService.LoadAsync();
        localSettings.HomeDrawerOpen = isOpen;
        await _localAppSettingsService.SaveAsync(localSettings);
        await MatomoProviderJs.SetCustomDimension(_jsRuntime, MatomoCustomDimensions.SidebarState,
            MatomoCustomizationDimensions.GetSidebarStateValue(isOpen));
    }

    /// <summary>
    /// Does nothing when the sort is unchanged, which saves a settings write. Otherwise it updates
    /// the field first and then persists it. The grid re-sorts on the next render.
    /// </summary>
    private async Task SetMyGamesSortAsync(HomeMyGamesSort sort)
    {
        if (_myGamesSort == sort)
        {
            return;
        }

        _myGamesSort = sort;
        var localSettings = await _localAppSettingsService.LoadAsync();
        localSettings.HomeMyGamesSort = sort;
        await _localAppSettingsService.SaveAsync(localSettings);
    }

    /// <summary>
    /// When switching to favorites, it fetches them again before saving, so the grid shows the
    /// current list. Switching back to installed games reuses the lists from the last
    /// LoadMyGamesAsync.
    /// </summary>
    private async Task SetMyGamesFilterAsync(HomeMyGamesFilter filter)
    {
        if (_myGamesFilter == filter)
        {
            return;
        }

        _myGamesFilter = filter;
        if (_isShowingFavoriteGames)
        {
            await LoadFavoriteGamesAsync();
        }

        var localSettings = await _localAppSettingsService.LoadAsync();
        localSettings.HomeMyGamesFilter = filter;
        await _localAppSettingsService.SaveAsync(localSettings);
    }

    /// <summary>
    /// Called by a game card when its favorite flag changes. It reloads only when the favorites
    /// view is active and the game is no longer a favorite, so the removed card leaves the grid.
    /// All other cases return without work.
    /// </summary>
    private async Task OnGameFavoriteChanged(GameTileClientDto game)
    {
        if (!_isShowingFavoriteGames || game.IsFavorite)
        {
            return;
        }

        await LoadFavoriteGamesAsync();
    }

    /// <summary>
    /// Sets the busy flag and renders at once so the sync button is disabled during the scan. It
    /// runs the crawler, reports how many game ids were found, waits one second and reloads the
    /// lists. The finally block clears the flag even when a step throws. The render after
    /// completion comes from the EventCallback that called this method.
    /// </summary>
    private async Task SyncInstalledGames()
    {
        _isSyncingGames = true;
        StateHasChanged();

        try
        {
            var result = await _gameCrawler.ExecuteAsync();
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
                MatomoEventConstants.EventActionSyncGames, null, result.FoundGameIds.Count);

            // Simulate waiting for API update.
            await Task.Delay(1000);
            await LoadMyGamesAsync();
        }
        finally
        {
            _isSyncingGames = false;
        }
    }

    /// <summary>
    /// Opening the drawer through the toggle also clears the new-notification badge. The click is
    /// reported afterwards.
    /// </summary>
    private async Task NotificationButtonClicked()
    {
        await ToggleDrawer();
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionClickNotificationsButton);
    }

    /// <summary>
    /// The target state is computed before SetDrawerOpenAsync flips _drawerOpen. This lets the
    /// analytics event name describe the action taken, open or close, rather than the resulting
    /// state.
    /// </summary>
    private async Task DrawerButtonClicked()
    {
        bool openingDrawer = !_drawerOpen;
        string eventName = openingDrawer
            ? MatomoEventConstants.EventNameDrawerButtonOpen
            : MatomoEventConstants.EventNameDrawerButtonClose;

        await SetDrawerOpenAsync(openingDrawer);
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionClickDrawerButton, eventName);
    }

    /// <summary>
    /// Reports the click first, then navigates to the detail page of the game id attached to the
    /// free-cheats entry.
    /// </summary>
    private async Task FreeBannerClicked(long gameId)
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionClickFreeGameBanner);
        _navigationManager.NavigateTo($"/game-details/{gameId}");
    }

    /// <summary>
    /// Rebuilds the banner list from the layout, keeping banners with a non-blank image that are
    /// visible to the user's account type. It clamps the index, ensures rotation has started and
    /// re-renders. Example: index 4 with three banners left becomes 2; with none left it becomes 0
    /// through Math.Max(-1, 0), and the carousel is not rendered.
    /// </summary>
    private async void BannersUpdated(object sender, EventArgs e)
    {
        BannerTargetUsers currentUserType = GetCurrentBannerTargetUser(CurrentUser.AccountType);
        _banners = [.. _layout.Banners
            .Where(b => !string.IsNullOrWhiteSpace(b.ImageUri))
            .Where(b => IsVisibleForUser(b, currentUserType))];

        _selectedBannerIndex = Math.Clamp(_selectedBannerIndex, 0, Math.Max(_banners.Count - 1, 0));
        // Does nothing when the loop already runs or fewer than two banners exist. A loop started
        // earlier keeps running if the count later drops to one; ShowNextBanner then returns early
        // on each tick.
        StartBannerAutoRotate();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Maps the account type to a banner target flag. Any type not listed maps to None.
    /// </summary>
    private static BannerTargetUsers GetCurrentBannerTargetUser(AccountTypes accountType) => accountType switch
    {
        AccountTypes.Free => BannerTargetUsers.FreeUsers,
        AccountTypes.Premium => BannerTargetUsers.PremiumUsers,
        AccountTypes.Elite => BannerTargetUsers.EliteUsers,
        _ => BannerTargetUsers.None
    };

    /// <summary>
    /// A banner targeting All is always shown. Otherwise it is shown when its target flags share a
    /// bit with the user's flag. A user mapped to None shares no bits, so only All banners reach
    /// them.
    /// </summary>
    private static bool IsVisibleForUser(BannerDto banner, BannerTargetUsers currentUserType)
        => banner.TargetUserType == BannerTargetUsers.All || (banner.TargetUserType & currentUserType) != BannerTargetUsers.None;

    /// <summary>
    /// Reports the banner's 1-based position in the filtered list, so the first banner reports 1;
    /// an id not found yields -1 + 1 = 0. The anchor's own href does the navigation.
    /// </summary>
    private async Task BannerClicked(BannerDto banner)
    {
        var targetPosition = _banners.FindIndex(b => b.Id == banner.Id) + 1;

        await MatomoProviderJs.TrackEvent(_jsRuntime,
            MatomoEventConstants.EventCategoryCustomContent,
            MatomoEventConstants.EventActionBannerClicked,
            $"{MatomoEventConstants.EventNameBannerPrefix}{banner.Id}",
            targetPosition);
    }

    /// <summary>
    /// Wraps backwards: index 0 of 3 becomes (0 - 1 + 3) % 3 = 2. The early return for zero or one
    /// banner also prevents a modulo by zero.
    /// </summary>
    private void ShowPreviousBanner()
    {
        if (_banners.Count <= 1)
        {
            return;
        }

        _bannerSlideDirection = -1;
        _selectedBannerIndex = (_selectedBannerIndex - 1 + _banners.Count) % _banners.Count;
    }

    /// <summary>
    /// Wraps forwards: index 2 of 3 becomes (2 + 1) % 3 = 0. It also sets the forward slide
    /// direction used by the animation class.
    /// </summary>
    private void ShowNextBanner()
    {
        if (_banners.Count <= 1)
        {
            return;
        }

        _bannerSlideDirection = 1;
        _selectedBannerIndex = (_selectedBannerIndex + 1) % _banners.Count;
    }

    /// <summary>
    /// Starts the loop without awaiting it and discards the task. Errors inside the loop are caught
    /// and logged there, so none are lost to the discarded task.
    /// </summary>
    private void StartBannerAutoRotate()
    {
        if (_bannerAutoRotateCancellationTokenSource is not null || _banners.Count <= 1)
        {
            return;
        }

        _bannerAutoRotateCancellationTokenSource = new CancellationTokenSource();
        _ = AutoRotateBannersAsync(_bannerAutoRotateCancellationTokenSource.Token);
    }

    /// <summary>
    /// Ticks every five seconds until the token is cancelled. Cancellation surfaces as
    /// OperationCanceledException and ends the loop silently. Any other exception is logged and
    /// also ends the loop; the token source stays set, so StartBannerAutoRotate will not start a
    /// new loop. The timer is disposed on exit.
    /// </summary>
    private async Task AutoRotateBannersAsync(CancellationToken cancellationToken)
    {
        using var timer = new PeriodicTimer(BannerAutoRotateInterval);

        try
        {
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                // A hover skips the tick without resetting the timer, so rotation resumes on the
                // first tick after the mouse leaves.
                if (_isBannerCarouselHovered)
                {
                    continue;
                }

                // State changes and renders are marshalled to the renderer's context because timer
                // continuations may run elsewhere.
                await InvokeAsync(() =>
                {
                    ShowNextBanner();
                    StateHasChanged();
                });
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Unexpected error while auto-rotating home banners.");
        }
    }

    /// <summary>
    /// Treats a direction of zero or more as forward. Only a -1 set by ShowPreviousBanner selects
    /// the backward slide.
    /// </summary>
    private string GetBannerSlideClass()
        => _bannerSlideDirection >= 0
            ? "banner-carousel__slide--forward"
            : "banner-carousel__slide--backward";

    private async Task ToggleDrawer()
    {
        await SetDrawerOpenAsync(!_drawerOpen);
    }

    /// <summary>
    /// Builds the page by hand with fixed sequence numbers. The renderer's diff matches frames by
    /// these numbers, so each must stay a literal that is unique in its region. The helper methods
    /// continue the numbering so their frames do not collide. Apart from the outer container,
    /// nothing appears until the skin name is loaded.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column home-container");
        builder.AddAttribute(2, CssScope);

        // Null until the first OnAfterRenderAsync loads the profile, so the first render is an
        // empty container.
        if (_selectedSkin != null)
        {
            builder.OpenElement(3, "div");
            // Example: a skin named "x" with the drawer open yields the class "left-side x
            // drawer-expanded".
            builder.AddAttribute(4, "class", "left-side " + _selectedSkin + (_drawerOpen ? " drawer-expanded" : string.Empty));
            builder.AddAttribute(5, CssScope);

            // Two skins get their own background component. The Holiday2024 skin gets none, and
            // every other skin name falls back to HomeDefault.
            if (_selectedSkin == SkinNameConstants.GoldenDragonSkinInternalName)
            {
                builder.OpenComponent<HomeGoldenDragon>(6);
                builder.CloseComponent();
            }
            else if (_selectedSkin == SkinNameConstants.WakeUpSamuraiSkinInternalName)
            {
                builder.OpenComponent<HomeWakeUpSamurai>(7);
                builder.CloseComponent();
            }
            else if (_selectedSkin != SkinNameConstants.Holiday2024SkinInternalName)
            {
                builder.OpenComponent<HomeDefault>(8);
                builder.CloseComponent();
            }

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "content-container");
            builder.AddAttribute(11, CssScope);

            // This check is what keeps _currentBanner from indexing an empty list.
            if (_banners.Count > 0)
            {
                BuildBannerCarousel(builder);
            }

            BuildMyGamesSection(builder);

            builder.CloseElement();
            builder.CloseElement();

            // Mini-variant drawer anchored right, with no overlay. Its open state is bound to
            // _drawerOpen, and the CSS variables set its width to 344px when open and 72px when
            // collapsed. The child content switches between the full and the icon-only layout.
            builder.OpenComponent<MudDrawer>(214);
            builder.AddComponentParameter(215, "Variant", DrawerVariant.Mini);
            builder.AddComponentParameter(216, "Elevation", 0);
            builder.AddComponentParameter(217, "Anchor", Anchor.Right);
            builder.AddComponentParameter(218, "Fixed", false);
            builder.AddComponentParameter(219, "Breakpoint", Breakpoint.Xxl);
            builder.AddComponentParameter(220, "Overlay", false);
            builder.AddComponentParameter(221, "Style", "--mud-drawer-width-right: 344px; --mud-drawer-width-mini-right: 72px; --mud-palette-drawer-background: transparent; z-index: 1;");
            builder.AddComponentParameter(222, "Open", _drawerOpen);
            builder.AddComponentParameter(223, "Class", "right-side-drawer");
            builder.AddAttribute(224, "ChildContent", (RenderFragment)(drawerBuilder =>
            {
                if (_drawerOpen)
                {
                    BuildOpenDrawer(drawerBuilder);
                }
                else
                {
                    BuildClosedDrawer(drawerBuilder);
                }
            }));
            builder.CloseComponent();

            // The overlays render last. Their reference captures fill the fields that the click
            // handlers and TriggerVerificationEmail use.
            builder.OpenComponent<Overlays.RateUsOnTrustpilotOverlay>(645);
            builder.AddComponentReferenceCapture(646, value => _rateUsOnTrustpilotOverlay = (Overlays.RateUsOnTrustpilotOverlay)value);
            builder.CloseComponent();

            builder.OpenComponent<VerifyEmailOverlay>(647);
            builder.AddComponentParameter(648, "TriggerVerificationEmail", new Func<Task>(TriggerVerificationEmail));
            builder.AddComponentReferenceCapture(649, value => _verifyEmailReminderOverlay = (VerifyEmailOverlay)value);
            builder.CloseComponent();

            builder.OpenComponent<VerifyEmailSuccessOverlay>(650);
            builder.AddComponentReferenceCapture(651, value => _emailVerifyOverlaySuccess = (VerifyEmailSuccessOverlay)value);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the carousel with hover tracking, previous and next arrows, the current slide and the
    /// position indicators. The arrows and indicators appear only with more than one banner. The
    /// slide is keyed by banner id, so a different banner produces a newly inserted element instead
    /// of an updated one, and its slide class applies to that new element.
    /// </summary>
    private void BuildBannerCarousel(RenderTreeBuilder builder)
    {
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "banner-carousel" + (_banners.Count == 1 ? " banner-carousel--single" : string.Empty));
        // These EventCallbacks re-render after each hover change. Only the rotation loop reads the
        // flag.
        builder.AddAttribute(14, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isBannerCarouselHovered = true; }));
        builder.AddAttribute(15, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isBannerCarouselHovered = false; }));
        builder.AddAttribute(16, CssScope);

        if (_banners.Count > 1)
        {
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "type", "button");
            builder.AddAttribute(19, "class", "banner-carousel__nav");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPreviousBanner));
            builder.AddAttribute(21, "aria-label", "Previous banner");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<div class=\"arrow-wrapper\" b-v2unzhq0yn><div class=\"client-home-carousel-back-arrow-icon\" b-v2unzhq0yn></div></div>");
            builder.CloseElement();
        }

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "banner-carousel__content banner-carousel__slide " + GetBannerSlideClass());
        builder.AddAttribute(26, CssScope);
        builder.SetKey(_currentBanner.Id);

        // A banner with a link becomes an anchor that reports the click and opens in the banner's
        // target without a referrer. Without a link it is a plain, non-clickable container around
        // the same image.
        if (!string.IsNullOrWhiteSpace(_currentBanner.Href))
        {
            builder.OpenElement(27, "a");
            builder.AddAttribute(28, "class", "banner-thumbnail banner-thumbnail--has-href");
            builder.AddAttribute(29, "href", _currentBanner.Href);
            builder.AddAttribute(30, "target", _currentBanner.HrefTarget);
            builder.AddAttribute(31, "rel", "noreferrer");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BannerClicked(_currentBanner)));
            builder.AddAttribute(33, CssScope);
            builder.OpenElement(34, "img");
            builder.AddAttribute(35, "class", "thumbnail-image");
            builder.AddAttribute(36, "src", _currentBanner.ImageUri);
            builder.AddAttribute(37, "alt", _currentBanner.ImageAltText);
            builder.AddAttribute(38, CssScope);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "banner-thumbnail");
            builder.AddAttribute(41, CssScope);
            builder.OpenElement(42, "img");
            builder.AddAttribute(43, "class", "thumbnail-image");
            builder.AddAttribute(44, "src", _currentBanner.ImageUri);
            builder.AddAttribute(45, "alt", _currentBanner.ImageAltText);
            builder.AddAttribute(46, CssScope);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (_banners.Count > 1)
        {
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "type", "button");
            builder.AddAttribute(49, "class", "banner-carousel__nav");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowNextBanner));
            builder.AddAttribute(51, "aria-label", "Next banner");
            builder.AddAttribute(52, CssScope);
            builder.AddMarkupContent(53, "<div class=\"arrow-wrapper\" b-v2unzhq0yn><div class=\"client-home-carousel-forward-arrow-icon\" b-v2unzhq0yn></div></div>");
            builder.CloseElement();
        }

        builder.CloseElement();

        if (_banners.Count > 1)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "banner-carousel__indicators");
            builder.AddAttribute(56, CssScope);
            for (int index = 0; index < _banners.Count; index++)
            {
                // Copies the loop counter into a local so each click lambda captures its own
                // value. Capturing the for variable directly would give every button the final
                // counter value.
                int bannerIndex = index;
                builder.OpenElement(57, "button");
                builder.AddAttribute(58, "type", "button");
                builder.AddAttribute(59, "class", "banner-carousel__indicator" + (_selectedBannerIndex == bannerIndex ? " banner-carousel__indicator--active" : string.Empty));
                // Jumping through an indicator changes only the index and keeps the last slide
                // direction.
                builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _selectedBannerIndex = bannerIndex; }));
                // Example: the second of three banners is labelled "Go to banner 2 of 3".
                builder.AddAttribute(61, "aria-label", $"Go to banner {bannerIndex + 1} of {_banners.Count}");
                builder.AddAttribute(62, CssScope);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Builds the toolbar, which holds the filter radio group, the sort radio group and the "show
    /// all" link with the filter's total. Below it comes either the grid of game cards or an
    /// empty-state panel whose texts, icon and button depend on the filter.
    /// </summary>
    private void BuildMyGamesSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "game-carousels");
        builder.AddAttribute(65, CssScope);
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "style", "width:100%;");
        builder.AddAttribute(68, "class", "my-games-section");
        builder.AddAttribute(69, CssScope);
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "my-games-toolbar");
        builder.AddAttribute(72, CssScope);
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "my-games-toolbar__filters");
        builder.AddAttribute(75, CssScope);

        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "my-games-filter-group");
        builder.AddAttribute(78, "role", "radiogroup");
        builder.AddAttribute(79, "aria-label", _localizer["client_home_b_test_carousel_my_games_txt"].Value);
        builder.AddAttribute(80, CssScope);

        builder.OpenElement(81, "button");
        builder.AddAttribute(82, "type", "button");
        builder.AddAttribute(83, "class", GetMyGamesFilterButtonClass(HomeMyGamesFilter.InstalledGames));
        builder.AddAttribute(84, "role", "radio");
        // Each chip reports its state through aria-checked, so assistive technology sees the pair
        // as a radio group with exactly one choice selected.
        builder.AddAttribute(85, "aria-checked", _myGamesFilter == HomeMyGamesFilter.InstalledGames);
        // The handler is async. The EventCallback re-renders after it finishes, after favorites
        // have loaded when switching to them.
        builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMyGamesFilterAsync(HomeMyGamesFilter.InstalledGames)));
        builder.AddAttribute(87, CssScope);
        builder.AddMarkupContent(88, "<span class=\"my-games-filter-chip__icon my-games-filter-chip__icon--installed\" b-v2unzhq0yn></span>");
        builder.OpenComponent<CytavanPlainText>(89);
        builder.AddComponentParameter(90, "Typo", Typo.inherit);
        builder.AddAttribute(91, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(92, GetMyGamesFilterLabel(HomeMyGamesFilter.InstalledGames))));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(94, "button");
        builder.AddAttribute(95, "type", "button");
        builder.AddAttribute(96, "class", GetMyGamesFilterButtonClass(HomeMyGamesFilter.FavoriteGames));
        builder.AddAttribute(97, "role", "radio");
        builder.AddAttribute(98, "aria-checked", _myGamesFilter == HomeMyGamesFilter.FavoriteGames);
        builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMyGamesFilterAsync(HomeMyGamesFilter.FavoriteGames)));
        builder.AddAttribute(100, CssScope);
        builder.AddMarkupContent(101, "<span class=\"my-games-filter-chip__icon my-games-filter-chip__icon--favorites\" b-v2unzhq0yn></span>");
        builder.OpenComponent<CytavanPlainText>(102);
        builder.AddComponentParameter(103, "Typo", Typo.inherit);
        builder.AddAttribute(104, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(105, GetMyGamesFilterLabel(HomeMyGamesFilter.FavoriteGames))));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "my-games-sort-controls");
        builder.AddAttribute(109, CssScope);
        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", "my-games-filter-group");
        builder.AddAttribute(112, "role", "radiogroup");
        builder.AddAttribute(113, "aria-label", _localizer["sort_by"].Value);
        builder.AddAttribute(114, CssScope);

        builder.OpenElement(115, "button");
        builder.AddAttribute(116, "type", "button");
        builder.AddAttribute(117, "class", GetMyGamesSortButtonClass(HomeMyGamesSort.LastPlayed));
        builder.AddAttribute(118, "role", "radio");
        builder.AddAttribute(119, "aria-checked", _myGamesSort == HomeMyGamesSort.LastPlayed);
        builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMyGamesSortAsync(HomeMyGamesSort.LastPlayed)));
        builder.AddAttribute(121, CssScope);
        builder.OpenComponent<MudTooltip>(122);
        builder.AddComponentParameter(123, "Text", _localizer["welcome_last_played_lbl_text"].Value);
        builder.AddComponentParameter(124, "Placement", Placement.Right);
        builder.AddComponentParameter(125, "RootClass", "mudtooltip-button");
        builder.AddComponentParameter(126, "Inline", false);
        builder.AddComponentParameter(127, "Class", "main-menu-tooltip");
        builder.AddAttribute(128, "ChildContent", (RenderFragment)(tooltipBuilder =>
            tooltipBuilder.AddMarkupContent(129, "<div class=\"my-games-filter-chip__icon my-games-filter-chip__icon--lastplayed\" b-v2unzhq0yn></div>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(131, "button");
        builder.AddAttribute(132, "type", "button");
        builder.AddAttribute(133, "class", GetMyGamesSortButtonClass(HomeMyGamesSort.TitleAscending));
        builder.AddAttribute(134, "role", "radio");
        builder.AddAttribute(135, "aria-checked", _myGamesSort == HomeMyGamesSort.TitleAscending);
        builder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMyGamesSortAsync(HomeMyGamesSort.TitleAscending)));
        builder.AddAttribute(137, CssScope);
        builder.OpenComponent<CytavanPlainText>(138);
        builder.AddComponentParameter(139, "Typo", Typo.inherit);
        builder.AddAttribute(140, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(141, "A-Z")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(143, "button");
        builder.AddAttribute(144, "type", "button");
        builder.AddAttribute(145, "class", GetMyGamesSortButtonClass(HomeMyGamesSort.TitleDescending));
        builder.AddAttribute(146, "role", "radio");
        builder.AddAttribute(147, "aria-checked", _myGamesSort == HomeMyGamesSort.TitleDescending);
        builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMyGamesSortAsync(HomeMyGamesSort.TitleDescending)));
        builder.AddAttribute(149, CssScope);
        builder.OpenComponent<CytavanPlainText>(150);
        builder.AddComponentParameter(151, "Typo", Typo.inherit);
        builder.AddAttribute(152, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(153, "Z-A")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The label uses the same localization key under both filters, followed by the active
        // filter's total in parentheses, for example "(12)".
        builder.OpenComponent<NavLink>(155);
        builder.AddComponentParameter(156, "href", _myGamesCountLinkHref);
        builder.AddComponentParameter(157, "class", "my-games-toolbar__show-all carousel-explore-icon-description");
        builder.AddAttribute(158, "ChildContent", (RenderFragment)(linkBuilder =>
        {
            linkBuilder.OpenComponent<CytavanPlainText>(159);
            linkBuilder.AddComponentParameter(160, "Typo", Typo.inherit);
            linkBuilder.AddAttribute(161, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(162, $"{_localizer["client_home_b_test_game_carousel_installed_games_txt"]} ({_myGamesCurrentFilterTotalCount})")));
            linkBuilder.CloseComponent();
            linkBuilder.AddMarkupContent(163, "<div class=\"my-games-toolbar__show-all-icon\" b-v2unzhq0yn></div>");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Read once here because each read of the property sorts the lists again.
        var gamesToDisplay = _myGamesToDisplay;
        if (gamesToDisplay.Count > 0)
        {
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "class", "my-games-grid");
            builder.AddAttribute(166, CssScope);
            foreach (var game in gamesToDisplay)
            {
                builder.OpenComponent<CytavanGameCardClient>(167);
                builder.AddComponentParameter(168, "Game", game);
                // Each card reports favorite toggles back so the favorites view can drop cards
                // that were un-favorited.
                builder.AddComponentParameter(169, "FavoriteChanged", EventCallback.Factory.Create<GameTileClientDto>(this, OnGameFavoriteChanged));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "my-games-empty-state");
            builder.AddAttribute(172, CssScope);
            builder.OpenElement(173, "div");
            builder.AddAttribute(174, "class", "d-flex flex-column align-center pa-12");
            builder.AddAttribute(175, CssScope);
            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "class", "circle-icon-container");
            builder.AddAttribute(178, CssScope);
            builder.OpenElement(179, "div");
            builder.AddAttribute(180, "class", "circle-icon " + _myGamesEmptyStateIconClass);
            builder.AddAttribute(181, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<CytavanPlainText>(183);
            builder.AddComponentParameter(184, "Class", "mt-6");
            builder.AddComponentParameter(185, "Typo", Typo.h3);
            builder.AddAttribute(186, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(187, new MarkupString(_localizer[_myGamesEmptyStateHeaderKey].Value))));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(189);
            builder.AddComponentParameter(190, "Class", "mt-4");
            builder.AddComponentParameter(191, "Typo", Typo.button);
            builder.AddComponentParameter(192, "Style", "color: var(--grey-color);");
            builder.AddAttribute(193, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(194, _localizer[_myGamesEmptyStateDescriptionKey].Value)));
            builder.CloseComponent();

            // An empty favorites view offers a link to the explore page. An empty installed view
            // offers the sync button, which is disabled while a sync runs.
            if (_isShowingFavoriteGames)
            {
                builder.OpenComponent<CytavanButton>(195);
                builder.AddComponentParameter(196, "Text", _localizer["explore_games_header1"].Value);
                builder.AddComponentParameter(197, "TextColor", "var(--tertiary-btn-color)");
                builder.AddComponentParameter(198, "IsClient", true);
                builder.AddComponentParameter(199, "Class", "game-explore-button mt-8");
                builder.AddComponentParameter(200, "Variant", Variant.Outlined);
                builder.AddComponentParameter(201, "Color", Color.Surface);
                builder.AddComponentParameter(202, "Href", "/game-explore");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<CytavanButton>(203);
                builder.AddComponentParameter(204, "TextColor", "var(--primary-btn-color)");
                builder.AddComponentParameter(205, "Variant", Variant.Filled);
                builder.AddComponentParameter(206, "Color", Color.Primary);
                builder.AddComponentParameter(207, "Width", "fit-content");
                builder.AddComponentParameter(208, "FullWidth", false);
                builder.AddComponentParameter(209, "Text", _localizer["installed_games_sync_btn_title_text"].Value);
                builder.AddComponentParameter(210, "Disabled", _isSyncingGames);
                builder.AddComponentParameter(211, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncInstalledGames));
                builder.AddComponentParameter(212, "Class", "mt-8");
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Full drawer in three parts. The top holds game requests, the restart prompt, the email
    /// warning and the voucher entry. The scrollable middle holds notifications and the free-cheats
    /// buttons. The bottom holds the achievements link, the collapse button and the social links.
    /// </summary>
    private void BuildOpenDrawer(RenderTreeBuilder builder)
    {
        builder.OpenElement(225, "div");
        builder.AddAttribute(226, "class", "right-side");
        builder.AddAttribute(227, CssScope);
        builder.OpenElement(228, "div");
        builder.AddAttribute(229, "class", "content-container mt-0");
        builder.AddAttribute(230, CssScope);

        builder.OpenElement(231, "div");
        builder.AddAttribute(232, "class", "top-container");
        builder.AddAttribute(233, CssScope);
        builder.OpenComponent<CytavanButton>(234);
        builder.AddComponentParameter(235, "Variant", Variant.Filled);
        builder.AddComponentParameter(236, "Color", Color.Primary);
        builder.AddComponentParameter(237, "IconClass", "game-requests-drawer-icon");
        builder.AddComponentParameter(238, "IsClient", true);
        builder.AddComponentParameter(239, "Class", "drawer-open-button home-menu-requests-el");
        builder.AddComponentParameter(240, "Padding", "0 20px");
        builder.AddComponentParameter(241, "Text", _localizer["game_requests_button"].Value);
        builder.AddComponentParameter(242, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(243, "Href", "/game-requests");
        builder.AddComponentParameter(244, "DivStyle", "width:100%;");
        builder.AddComponentParameter(245, "FullWidth", true);
        builder.AddComponentParameter(246, "Width", "100%");
        builder.CloseComponent();

        // Shown only while the update service asks for it. The StateChanged subscription
        // re-renders this component so the prompt can appear or disappear. Clicking it runs
        // InstallDownloadedUpdateAsync.
        if (_clientUpdateService.DisplayDrawerPrompt)
        {
            builder.OpenComponent<MudTooltip>(247);
            builder.AddComponentParameter(248, "Placement", Placement.Left);
            builder.AddComponentParameter(249, "RootClass", "mudtooltip-button");
            builder.AddComponentParameter(250, "Inline", false);
            builder.AddComponentParameter(251, "Class", "main-menu-tooltip");
            builder.AddAttribute(252, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanButton>(253);
                tooltipBuilder.AddComponentParameter(254, "Variant", Variant.Filled);
                tooltipBuilder.AddComponentParameter(255, "Color", Color.Primary);
                tooltipBuilder.AddComponentParameter(256, "IconClass", "client-update-drawer-icon");
                tooltipBuilder.AddComponentParameter(257, "IsClient", true);
                tooltipBuilder.AddComponentParameter(258, "Class", "drawer-open-button home-menu-update-el");
                tooltipBuilder.AddComponentParameter(259, "Padding", "0 20px");
                tooltipBuilder.AddComponentParameter(260, "Text", _localizer["client_update_drawer_restart_button"].Value);
                tooltipBuilder.AddComponentParameter(261, "TextColor", "var(--primary-btn-color)");
                tooltipBuilder.AddComponentParameter(262, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _clientUpdateService.InstallDownloadedUpdateAsync));
                tooltipBuilder.AddComponentParameter(263, "DivStyle", "width:100%;");
                tooltipBuilder.AddComponentParameter(264, "FullWidth", true);
                tooltipBuilder.AddComponentParameter(265, "Width", "100%");
                tooltipBuilder.CloseComponent();
            }));
            builder.AddAttribute(266, "TooltipContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanPlainText>(267);
                tooltipBuilder.AddComponentParameter(268, "Style", "color: var(--tooltip-font-color);");
                tooltipBuilder.AddAttribute(269, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(270, _localizer["client_update_drawer_tooltip"].Value)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Clicking the entry opens the verification reminder, the same action as the icon in the
        // collapsed drawer.
        if (_emailNotConfirmed)
        {
            builder.OpenElement(271, "div");
            builder.AddAttribute(272, "class", "img-and-txt-wrapper");
            builder.AddAttribute(273, CssScope);
            builder.OpenElement(274, "div");
            builder.AddAttribute(275, "class", "img-and-txt-wrapper-container");
            builder.AddAttribute(276, CssScope);
            builder.OpenElement(277, "div");
            builder.AddAttribute(278, "class", "img-and-txt-wrapper-container__content");
            builder.AddAttribute(279, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenVerifyEmailReminderOverlay));
            builder.AddAttribute(280, CssScope);
            builder.OpenComponent<MudPaper>(281);
            builder.AddComponentParameter(282, "Class", "d-flex img-and-txt-wrapper-icon-wrapper open");
            builder.AddComponentParameter(283, "Elevation", 0);
            builder.AddAttribute(284, "ChildContent", (RenderFragment)(paperBuilder =>
                paperBuilder.AddMarkupContent(285, "<img src=\"./images/icons/multipurpose/warning-icon.webp?v=1\" width=\"40\" height=\"40\" b-v2unzhq0yn>")));
            builder.CloseComponent();
            builder.OpenElement(287, "div");
            builder.AddAttribute(288, "class", "img-and-txt-wrapper-container__text-content");
            builder.AddAttribute(289, CssScope);
            builder.OpenComponent<CytavanPlainText>(290);
            builder.AddComponentParameter(291, "Class", "img-and-txt-wrapper-container__text-content__header");
            builder.AddAttribute(292, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<CytavanPlainText>(293);
                headerBuilder.AddComponentParameter(294, "Typo", Typo.inherit);
                headerBuilder.AddComponentParameter(295, "Class", "txt-header");
                headerBuilder.AddAttribute(296, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(297, _localizer["confirmemail_header"].Value)));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // The pulsing voucher entry leads to the premium tab of the profile settings.
        if (_voucherAvailable)
        {
            builder.OpenElement(298, "div");
            builder.AddAttribute(299, "class", "img-and-txt-wrapper heartbeat");
            builder.AddAttribute(300, CssScope);
            builder.OpenElement(301, "div");
            builder.AddAttribute(302, "class", "img-and-txt-wrapper-container");
            builder.AddAttribute(303, CssScope);
            builder.OpenElement(304, "div");
            builder.AddAttribute(305, "class", "img-and-txt-wrapper-container__content");
            builder.AddAttribute(306, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPremiumTab));
            builder.AddAttribute(307, CssScope);
            builder.OpenComponent<MudPaper>(308);
            builder.AddComponentParameter(309, "Class", "d-flex img-and-txt-wrapper-icon-wrapper open");
            builder.AddComponentParameter(310, "Elevation", 0);
            builder.AddAttribute(311, "ChildContent", (RenderFragment)(paperBuilder =>
                paperBuilder.AddMarkupContent(312, "<img src=\"./images/icons/multipurpose/gift-icon.webp?v=2\" width=\"40\" height=\"40\" b-v2unzhq0yn>")));
            builder.CloseComponent();
            builder.OpenElement(314, "div");
            builder.AddAttribute(315, "class", "img-and-txt-wrapper-container__text-content");
            builder.AddAttribute(316, CssScope);
            builder.OpenComponent<CytavanPlainText>(317);
            builder.AddComponentParameter(318, "Class", "img-and-txt-wrapper-container__text-content__header");
            builder.AddAttribute(319, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<CytavanPlainText>(320);
                headerBuilder.AddComponentParameter(321, "Typo", Typo.inherit);
                headerBuilder.AddComponentParameter(322, "Class", "txt-header");
                headerBuilder.AddAttribute(323, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(324, _localizer["unused_voucher_available_header"].Value)));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(326, "div");
        builder.AddAttribute(327, "class", "middle-container-scrollable");
        builder.AddAttribute(328, CssScope);

        // Notifications appear in the order NotificationsUpdated sorted them: sticky first, then
        // newest.
        if (_notifications.Count > 0)
        {
            builder.OpenElement(329, "div");
            builder.AddAttribute(330, "class", "notification-group");
            builder.AddAttribute(331, CssScope);
            foreach (var notification in _notifications)
            {
                builder.OpenComponent<NotificationItem>(332);
                builder.AddComponentParameter(333, "Notification", notification);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        // Free-cheats buttons appear for every account type except Premium, Elite included.
        if (CurrentUser.AccountType != AccountTypes.Premium)
        {
            foreach (var item in _freeCheatsGamesList)
            {
                builder.OpenComponent<MudTooltip>(334);
                builder.AddComponentParameter(335, "Placement", Placement.Left);
                builder.AddComponentParameter(336, "RootClass", "mudtooltip-button");
                builder.AddComponentParameter(337, "Inline", false);
                builder.AddComponentParameter(338, "Class", "main-menu-tooltip");
                builder.AddAttribute(339, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<CytavanButton>(340);
                    tooltipBuilder.AddComponentParameter(341, "Variant", Variant.Filled);
                    tooltipBuilder.AddComponentParameter(342, "Color", Color.Secondary);
                    tooltipBuilder.AddComponentParameter(343, "IconClass", "free-cheats-drawer-icon");
                    tooltipBuilder.AddComponentParameter(344, "IsClient", true);
                    tooltipBuilder.AddComponentParameter(345, "Class", "drawer-open-button");
                    tooltipBuilder.AddComponentParameter(346, "Padding", "0 12px");
                    tooltipBuilder.AddComponentParameter(347, "Text", item.Item1);
                    tooltipBuilder.AddComponentParameter(348, "TextColor", "var(--premium-btn-color)");
                    tooltipBuilder.AddComponentParameter(349, "DivStyle", "width:100%;");
                    tooltipBuilder.AddComponentParameter(350, "FullWidth", true);
                    tooltipBuilder.AddComponentParameter(351, "Width", "100%");
                    // Each foreach iteration has its own item variable, so every button navigates
                    // to its own game id.
                    tooltipBuilder.AddComponentParameter(352, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FreeBannerClicked(item.Item2)));
                    tooltipBuilder.CloseComponent();
                }));
                builder.AddAttribute(353, "TooltipContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<CytavanPlainText>(354);
                    tooltipBuilder.AddAttribute(355, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddContent(356, _localizer["free_cheats_tooltip_txt"].Value)));
                    tooltipBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();

        builder.OpenElement(358, "div");
        builder.AddAttribute(359, "class", "bottom-container");
        builder.AddAttribute(360, CssScope);
        builder.OpenElement(361, "div");
        builder.AddAttribute(362, "class", "achievements");
        builder.AddAttribute(363, CssScope);
        builder.OpenComponent<MudLink>(364);
        builder.AddComponentParameter(365, "Class", "achievements__container");
        builder.AddComponentParameter(366, "Href", "/achievements");
        builder.AddComponentParameter(367, "Style", "text-decoration: none !important;");
        // The method group becomes a RenderFragment, so the header is built with the current user
        // data on each render.
        builder.AddAttribute(368, "ChildContent", (RenderFragment)BuildAchievementsHeader);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(404, "div");
        builder.AddAttribute(405, "class", "d-flex gap-3");
        builder.AddAttribute(406, "style", "width: 100%; align-items: center;");
        builder.AddAttribute(407, CssScope);
        builder.OpenComponent<MudTooltip>(408);
        builder.AddComponentParameter(409, "Placement", Placement.Left);
        builder.AddComponentParameter(410, "RootClass", "mudtooltip-button");
        builder.AddComponentParameter(411, "Inline", false);
        builder.AddComponentParameter(412, "Class", "main-menu-tooltip");
        builder.AddAttribute(413, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanButton>(414);
            tooltipBuilder.AddComponentParameter(415, "Variant", Variant.Outlined);
            tooltipBuilder.AddComponentParameter(416, "Color", Color.Default);
            tooltipBuilder.AddComponentParameter(417, "IconClass", "right-panel-close-icon");
            tooltipBuilder.AddComponentParameter(418, "IsClient", true);
            tooltipBuilder.AddComponentParameter(419, "Class", "drawer-close-button");
            tooltipBuilder.AddComponentParameter(420, "Padding", "0");
            tooltipBuilder.AddComponentParameter(421, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DrawerButtonClicked));
            tooltipBuilder.CloseComponent();
        }));
        builder.AddAttribute(422, "TooltipContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanPlainText>(423);
            tooltipBuilder.AddAttribute(424, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(425, _localizer["home_page_drawer_button_collapse"].Value)));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(427, "div");
        builder.AddAttribute(428, "class", "social-icons flex-grow-1");
        builder.AddAttribute(429, CssScope);

        // Each social link takes its address from localization and opens in a new tab without a
        // referrer.
        builder.OpenElement(430, "a");
        builder.AddAttribute(431, "class", "icon-a youtube");
        builder.AddAttribute(432, "aria-label", "Youtube");
        builder.AddAttribute(433, "href", _localizer["youtube_channel_link"].Value);
        builder.AddAttribute(434, "target", "_blank");
        builder.AddAttribute(435, "rel", "noreferrer");
        builder.AddAttribute(436, CssScope);
        builder.CloseElement();

        builder.OpenElement(438, "a");
        builder.AddAttribute(439, "class", "icon-a tiktok");
        builder.AddAttribute(440, "aria-label", "TikTok");
        builder.AddAttribute(441, "href", _localizer["footer_tiktok_link"].Value);
        builder.AddAttribute(442, "target", "_blank");
        builder.AddAttribute(443, "rel", "noreferrer");
        builder.AddAttribute(444, CssScope);
        builder.CloseElement();

        builder.OpenElement(446, "a");
        builder.AddAttribute(447, "class", "icon-a discord");
        builder.AddAttribute(448, "aria-label", "Discord");
        builder.AddAttribute(449, "href", _localizer["discord_invite_link"].Value);
        builder.AddAttribute(450, "target", "_blank");
        builder.AddAttribute(451, "rel", "noreferrer");
        builder.AddAttribute(452, CssScope);
        builder.CloseElement();

        builder.OpenElement(454, "a");
        builder.AddAttribute(455, "class", "icon-a instagram");
        builder.AddAttribute(456, "aria-label", "Instagram");
        builder.AddAttribute(457, "href", _localizer["instagram_channel_link"].Value);
        builder.AddAttribute(458, "target", "_blank");
        builder.AddAttribute(459, "rel", "noreferrer");
        builder.AddAttribute(460, CssScope);
        builder.CloseElement();

        builder.OpenElement(462, "a");
        builder.AddAttribute(463, "class", "icon-a reddit");
        builder.AddAttribute(464, "aria-label", "Reddit");
        builder.AddAttribute(465, "href", _localizer["reddit_channel_link"].Value);
        builder.AddAttribute(466, "target", "_blank");
        builder.AddAttribute(467, "rel", "noreferrer");
        builder.AddAttribute(468, CssScope);
        builder.CloseElement();

        // The rating icon has no href; its click opens the overlay captured in BuildRenderTree.
        builder.OpenElement(470, "a");
        builder.AddAttribute(471, "class", "icon-a trustpilot trustpilot-pointer");
        builder.AddAttribute(472, "aria-label", "Trustpilot");
        builder.AddAttribute(473, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTruspilotClick));
        builder.AddAttribute(474, CssScope);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// With selected achievements it shows their 48px icons and a "+N" label, where N is the total
    /// count minus the selected count: 10 earned with 3 selected shows "+7". A null or empty
    /// selection shows the trophy with the generic label instead.
    /// </summary>
    private void BuildAchievementsHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(369, "div");
        builder.AddAttribute(370, "class", "achievements__container__header");
        builder.AddAttribute(371, CssScope);
        builder.OpenElement(372, "div");
        builder.AddAttribute(373, "class", "achievements__container__header__icons");
        builder.AddAttribute(374, CssScope);

        // The null-conditional Count compared with 0 gives false for a null list, which sends it
        // to the trophy branch.
        if (CurrentUser.SelectedAchievements?.Count > 0)
        {
            foreach (var achievement in CurrentUser.SelectedAchievements)
            {
                builder.OpenElement(375, "img");
                builder.AddAttribute(376, "src", achievement.IconUri);
                builder.AddAttribute(377, "width", "48");
                builder.AddAttribute(378, "height", "48");
                builder.AddAttribute(379, CssScope);
                builder.CloseElement();
            }

            builder.OpenComponent<CytavanPlainText>(380);
            builder.AddComponentParameter(381, "Typo", Typo.body2);
            builder.AddComponentParameter(382, "Class", "more-achievement-count-text");
            builder.AddAttribute(383, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenElement(384, "b");
                textBuilder.AddAttribute(385, CssScope);
                textBuilder.AddContent(386, $"+{CurrentUser.UserAchievementsCount - CurrentUser.SelectedAchievements.Count}");
                textBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudImage>(387);
            builder.AddComponentParameter(388, "Class", "mr-1");
            builder.AddComponentParameter(389, "Src", "images/icons/home/achievement-trophy.svg?v=1");
            builder.AddComponentParameter(390, "Width", (int?)32);
            builder.AddComponentParameter(391, "Height", (int?)32);
            builder.CloseComponent();

            builder.OpenElement(393, "div");
            builder.AddAttribute(394, "class", "your-achievements-container");
            builder.AddAttribute(395, CssScope);
            builder.OpenComponent<CytavanPlainText>(396);
            builder.AddComponentParameter(397, "Style", "white-space: nowrap; text-transform: uppercase;");
            builder.AddAttribute(398, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenElement(399, "b");
                textBuilder.AddAttribute(400, CssScope);
                textBuilder.AddContent(401, _localizer["your_achievements_txt"].Value);
                textBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(402, "<div class=\"ml-auto your-achievements-arrow-icon\" b-v2unzhq0yn></div>");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Collapsed drawer with icon-only buttons. Tooltips carry the texts that the open drawer shows
    /// inline. It shows the same conditional entries as the open drawer, plus a bell with an unread
    /// badge, the free-cheats icons, an achievements link and the expand button.
    /// </summary>
    private void BuildClosedDrawer(RenderTreeBuilder builder)
    {
        builder.OpenElement(475, "div");
        builder.AddAttribute(476, "class", "right-side drawer-closed");
        builder.AddAttribute(477, CssScope);
        builder.OpenElement(478, "div");
        builder.AddAttribute(479, CssScope);

        builder.OpenComponent<MudTooltip>(480);
        builder.AddComponentParameter(481, "Placement", Placement.Left);
        builder.AddComponentParameter(482, "RootClass", "mudtooltip-button");
        builder.AddComponentParameter(483, "Inline", false);
        builder.AddComponentParameter(484, "Class", "main-menu-tooltip");
        builder.AddAttribute(485, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanButton>(486);
            tooltipBuilder.AddComponentParameter(487, "Variant", Variant.Filled);
            tooltipBuilder.AddComponentParameter(488, "Color", Color.Primary);
            tooltipBuilder.AddComponentParameter(489, "IconClass", "game-requests-drawer-icon");
            tooltipBuilder.AddComponentParameter(490, "IsClient", true);
            tooltipBuilder.AddComponentParameter(491, "Class", "drawer-request-button mb-3");
            tooltipBuilder.AddComponentParameter(492, "Padding", "0");
            tooltipBuilder.AddComponentParameter(493, "Href", "/game-requests");
            tooltipBuilder.CloseComponent();
        }));
        builder.AddAttribute(494, "TooltipContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanPlainText>(495);
            tooltipBuilder.AddComponentParameter(496, "Style", "color: var(--tooltip-font-color);");
            tooltipBuilder.AddAttribute(497, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(498, _localizer["game_requests_button"].Value)));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Same update condition and action as in the open drawer, rendered as an icon with a
        // tooltip.
        if (_clientUpdateService.DisplayDrawerPrompt)
        {
            builder.OpenComponent<MudTooltip>(499);
            builder.AddComponentParameter(500, "Placement", Placement.Left);
            builder.AddComponentParameter(501, "RootClass", "mudtooltip-button");
            builder.AddComponentParameter(502, "Inline", false);
            builder.AddComponentParameter(503, "Class", "main-menu-tooltip");
            builder.AddAttribute(504, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanButton>(505);
                tooltipBuilder.AddComponentParameter(506, "Variant", Variant.Filled);
                tooltipBuilder.AddComponentParameter(507, "Color", Color.Primary);
                tooltipBuilder.AddComponentParameter(508, "IconClass", "client-update-drawer-icon");
                tooltipBuilder.AddComponentParameter(509, "IsClient", true);
                tooltipBuilder.AddComponentParameter(510, "Class", "drawer-request-button mb-3");
                tooltipBuilder.AddComponentParameter(511, "Padding", "0");
                tooltipBuilder.AddComponentParameter(512, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _clientUpdateService.InstallDownloadedUpdateAsync));
                tooltipBuilder.CloseComponent();
            }));
            builder.AddAttribute(513, "TooltipContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanPlainText>(514);
                tooltipBuilder.AddComponentParameter(515, "Style", "color: var(--tooltip-font-color);");
                tooltipBuilder.AddAttribute(516, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(517, _localizer["client_update_drawer_tooltip"].Value)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(518, "div");
        builder.AddAttribute(519, "class", "d-flex flex-column gap-3");
        builder.AddAttribute(520, CssScope);

        if (_emailNotConfirmed)
        {
            builder.OpenComponent<MudTooltip>(521);
            builder.AddComponentParameter(522, "Placement", Placement.Left);
            builder.AddComponentParameter(523, "RootClass", "mudtooltip-button");
            builder.AddComponentParameter(524, "Inline", false);
            builder.AddComponentParameter(525, "Class", "main-menu-tooltip");
            builder.AddAttribute(526, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<MudPaper>(527);
                tooltipBuilder.AddComponentParameter(528, "Class", "d-flex img-and-txt-wrapper-icon-wrapper cursor-pointer");
                tooltipBuilder.AddComponentParameter(529, "Elevation", 0);
                tooltipBuilder.AddComponentParameter(530, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenVerifyEmailReminderOverlay));
                tooltipBuilder.AddAttribute(531, "ChildContent", (RenderFragment)(paperBuilder =>
                    paperBuilder.AddMarkupContent(532, "<img src=\"./images/icons/multipurpose/warning-icon.webp?v=1\" width=\"40\" height=\"40\" b-v2unzhq0yn>")));
                tooltipBuilder.CloseComponent();
            }));
            builder.AddAttribute(533, "TooltipContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanPlainText>(534);
                tooltipBuilder.AddComponentParameter(535, "Style", "color: var(--tooltip-font-color);");
                tooltipBuilder.AddAttribute(536, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(537, _localizer["confirmemail_header"].Value)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        if (_voucherAvailable)
        {
            builder.OpenComponent<MudTooltip>(538);
            builder.AddComponentParameter(539, "Placement", Placement.Left);
            builder.AddComponentParameter(540, "RootClass", "mudtooltip-button");
            builder.AddComponentParameter(541, "Inline", false);
            builder.AddComponentParameter(542, "Class", "main-menu-tooltip");
            builder.AddAttribute(543, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<MudPaper>(544);
                tooltipBuilder.AddComponentParameter(545, "Class", "d-flex img-and-txt-wrapper-icon-wrapper heartbeat cursor-pointer");
                tooltipBuilder.AddComponentParameter(546, "Elevation", 0);
                tooltipBuilder.AddComponentParameter(547, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPremiumTab));
                tooltipBuilder.AddAttribute(548, "ChildContent", (RenderFragment)(paperBuilder =>
                    paperBuilder.AddMarkupContent(549, "<img src=\"./images/icons/multipurpose/gift-icon.webp?v=2\" width=\"40\" height=\"40\" b-v2unzhq0yn>")));
                tooltipBuilder.CloseComponent();
            }));
            builder.AddAttribute(550, "TooltipContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<CytavanPlainText>(551);
                tooltipBuilder.AddComponentParameter(552, "Style", "color: var(--tooltip-font-color);");
                tooltipBuilder.AddAttribute(553, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(554, _localizer["unused_voucher_available_header"].Value)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // The bell appears only when notifications exist. Clicking it opens the drawer, which
        // clears the badge count.
        if (_notifications.Count > 0)
        {
            builder.OpenComponent<MudBadge>(555);
            // The badge hides at zero and otherwise shows the number of notifications first seen
            // while the drawer was closed.
            builder.AddComponentParameter(556, "Visible", _newNotifications > 0);
            builder.AddComponentParameter(557, "Content", _newNotifications);
            builder.AddComponentParameter(558, "Overlap", true);
            builder.AddComponentParameter(559, "Origin", Origin.BottomRight);
            builder.AddComponentParameter(560, "Color", Color.Error);
            builder.AddAttribute(561, "ChildContent", (RenderFragment)(badgeBuilder =>
            {
                badgeBuilder.OpenComponent<MudTooltip>(562);
                badgeBuilder.AddComponentParameter(563, "Placement", Placement.Left);
                badgeBuilder.AddComponentParameter(564, "RootClass", "mudtooltip-button");
                badgeBuilder.AddComponentParameter(565, "Inline", false);
                badgeBuilder.AddComponentParameter(566, "Class", "main-menu-tooltip");
                badgeBuilder.AddAttribute(567, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<MudPaper>(568);
                    tooltipBuilder.AddComponentParameter(569, "Class", "d-flex notifications-drawer-icon-wrapper cursor-pointer");
                    tooltipBuilder.AddComponentParameter(570, "Elevation", 0);
                    tooltipBuilder.AddComponentParameter(571, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NotificationButtonClicked));
                    tooltipBuilder.AddAttribute(572, "ChildContent", (RenderFragment)(paperBuilder =>
                        paperBuilder.AddMarkupContent(573, "<div class=\"client-home-drawer-outlined-icon notifications-drawer-icon\" b-v2unzhq0yn></div>")));
                    tooltipBuilder.CloseComponent();
                }));
                badgeBuilder.AddAttribute(574, "TooltipContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<CytavanPlainText>(575);
                    tooltipBuilder.AddAttribute(576, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddContent(577, _localizer["home_page_drawer_button_notifications"].Value)));
                    tooltipBuilder.CloseComponent();
                }));
                badgeBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(579, "div");
        builder.AddAttribute(580, "class", "my-3");
        builder.AddAttribute(581, "style", "overflow-y: auto; padding-right: 2px; display: flex; flex-direction: column; gap: 12px;");
        builder.AddAttribute(582, CssScope);

        // Same account check as the open drawer. The label moves from the button text into the
        // tooltip.
        if (CurrentUser.AccountType != AccountTypes.Premium)
        {
            foreach (var item in _freeCheatsGamesList)
            {
                builder.OpenComponent<MudTooltip>(583);
                builder.AddComponentParameter(584, "Placement", Placement.Left);
                builder.AddComponentParameter(585, "RootClass", "mudtooltip-button");
                builder.AddComponentParameter(586, "Inline", false);
                builder.AddComponentParameter(587, "Class", "main-menu-tooltip");
                builder.AddAttribute(588, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<CytavanButton>(589);
                    tooltipBuilder.AddComponentParameter(590, "Variant", Variant.Filled);
                    tooltipBuilder.AddComponentParameter(591, "Color", Color.Secondary);
                    tooltipBuilder.AddComponentParameter(592, "IconClass", "free-cheats-drawer-icon");
                    tooltipBuilder.AddComponentParameter(593, "IsClient", true);
                    tooltipBuilder.AddComponentParameter(594, "Class", "drawer-mini-button");
                    tooltipBuilder.AddComponentParameter(595, "Padding", "0");
                    tooltipBuilder.AddComponentParameter(596, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FreeBannerClicked(item.Item2)));
                    tooltipBuilder.CloseComponent();
                }));
                builder.AddAttribute(597, "TooltipContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<CytavanPlainText>(598);
                    tooltipBuilder.AddComponentParameter(599, "Style", "color: var(--tooltip-font-color);");
                    tooltipBuilder.AddAttribute(600, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddContent(601, item.Item1)));
                    tooltipBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();

        builder.OpenElement(603, "div");
        builder.AddAttribute(604, "class", "mt-auto d-flex flex-column gap-3");
        builder.AddAttribute(605, CssScope);

        builder.OpenComponent<MudTooltip>(606);
        builder.AddComponentParameter(607, "Placement", Placement.Left);
        builder.AddComponentParameter(608, "RootClass", "mudtooltip-button");
        builder.AddComponentParameter(609, "Inline", false);
        builder.AddComponentParameter(610, "Class", "main-menu-tooltip");
        builder.AddAttribute(611, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudLink>(612);
            tooltipBuilder.AddComponentParameter(613, "Href", "/achievements");
            tooltipBuilder.AddComponentParameter(614, "Style", "text-decoration: none !important; text-align: center; display: block; height: 40px; width: 40px;");
            tooltipBuilder.AddAttribute(615, "ChildContent", (RenderFragment)(linkBuilder =>
            {
                linkBuilder.OpenComponent<MudImage>(616);
                linkBuilder.AddComponentParameter(617, "Src", "images/icons/home/achievement-trophy.svg?v=1");
                linkBuilder.AddComponentParameter(618, "Width", (int?)32);
                linkBuilder.AddComponentParameter(619, "Height", (int?)32);
                linkBuilder.CloseComponent();
            }));
            tooltipBuilder.CloseComponent();
        }));
        builder.AddAttribute(620, "TooltipContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanPlainText>(621);
            tooltipBuilder.AddComponentParameter(622, "Style", "color: var(--tooltip-font-color);");
            tooltipBuilder.AddAttribute(623, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(624, _localizer["your_achievements_txt"].Value)));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTooltip>(626);
        builder.AddComponentParameter(627, "Placement", Placement.Left);
        builder.AddComponentParameter(628, "RootClass", "mudtooltip-button");
        builder.AddComponentParameter(629, "Inline", false);
        builder.AddComponentParameter(630, "Class", "main-menu-tooltip");
        builder.AddAttribute(631, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanButton>(632);
            tooltipBuilder.AddComponentParameter(633, "Variant", Variant.Outlined);
            tooltipBuilder.AddComponentParameter(634, "Color", Color.Default);
            tooltipBuilder.AddComponentParameter(635, "IconClass", "right-panel-open-icon");
            tooltipBuilder.AddComponentParameter(636, "IsClient", true);
            tooltipBuilder.AddComponentParameter(637, "Class", "drawer-open-button");
            tooltipBuilder.AddComponentParameter(638, "Padding", "0");
            // Shares DrawerButtonClicked with the collapse button. Here _drawerOpen is false, so
            // the action opens the drawer and reports the open event name.
            tooltipBuilder.AddComponentParameter(639, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DrawerButtonClicked));
            tooltipBuilder.CloseComponent();
        }));
        builder.AddAttribute(640, "TooltipContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<CytavanPlainText>(641);
            tooltipBuilder.AddAttribute(642, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(643, _localizer["home_page_drawer_button_expand"].Value)));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
