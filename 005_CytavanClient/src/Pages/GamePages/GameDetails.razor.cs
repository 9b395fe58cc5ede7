/*
 * Drives the game details page. On each parameter change it resolves the route's game and version,
 * redirecting to the latest version when none is given, and selects them in the active-game
 * service. It then copies the selected version, cheats and cheat groups into fields for rendering.
 * It picks at most one first-visit prompt (retired notice, free trial offer, mini tutorial or
 * important hint) in that priority order. It also queues an NPS survey that opens only once the
 * tutorial, hint and tour are out of the way. Service events are subscribed in RegisterCallbacks
 * and removed on Dispose; their handlers update fields and rerender through InvokeAsync. Voucher
 * and free-trial redemption move through overlays, redeem via the account service, refresh the
 * current user and then reload cheats.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.GameDetails;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Services.Tutorials;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;
using SurveyConstants = Cytavan.Models.Constants.SurveyConstants;

namespace Cytavan.Client.Pages.GamePages;

[Authorize]
[Route("/game-details/{gameId:long}")]
[Route("/game-details/{gameId:long}/version/{versionId:long}")]
[Route("/game-details/{gameId:long}/version/{versionId:long}/target-tab/{targetTab?}")]
public partial class GameDetails : ComponentBase, IDisposable
{
    private const string GuideIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,3l-1.67,1.67L18.67,3L17,4.67L15.33,3l-1.66,1.67L12,3l-1.67,1.67L8.67,3L7,4.67L5.33,3L3.67,4.67L2,3v16 c0,1.1,0.9,2,2,2l16,0c1.1,0,2-0.9,2-2V3z M11,19H4v-6h7V19z M20,19h-7v-2h7V19z M20,15h-7v-2h7V15z M20,11H4V8h16V11z\"/></g>";

    private readonly string _errorMsgContent = "game_details_start_error_content_";

    private readonly string _errorMsgHeader = "game_details_start_error_header_";

    /// <summary>
    /// Extra HTML attributes for the play button. The id entry is added under a ContainsKey guard
    /// because OnParametersSetAsync runs on every parameter change and Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    private readonly Dictionary<string, object> _playBtnAttribute = [];

    private string? _cheatActivationFailedErrorMessage;
    /// <summary>
    /// Set while a voucher or free-trial redemption is in progress. It is cleared when a cheat
    /// refresh arrives or when the free premium confirmation is cancelled.
    /// </summary>
    private bool _activatingVoucher;
    /// <summary>
    /// While true, the queued NPS survey is held back; CloseImportantHintOverlay clears it and
    /// retries the survey.
    /// </summary>
    private bool _isImportantHintOverlayOpen;
    /// <summary>
    /// Guards against overlapping calls from renders and close handlers opening the survey twice.
    /// </summary>
    private bool _isOpeningNpsSurveyOverlay;
    /// <summary>
    /// Holds the result of RestartAsAdmin; it is reset when the cheat activation error overlay
    /// closes.
    /// </summary>
    private bool _isRestarting;
    private bool _shouldShowRetiredReasonOverlay;
    /// <summary>
    /// Recomputed on each parameter pass and cleared once the survey has been opened and recorded.
    /// </summary>
    private bool _shouldOpenNpsSurveyOverlay;
    private bool _isLeftPanelCollapsed;
    private bool _showCheatTypeIcons;
    private bool _showCheatRecommendations;
    /// <summary>
    /// Overlay component references captured from the markup; null! only silences the compiler
    /// until the reference is assigned.
    /// </summary>
    private ConfirmFreePremiumRedemptionOverlay _confirmFreePremiumRedemptionOverlay = null!;
    private ConfirmUrgentFreeTrialRedemptionOverlay _confirmUrgentFreeTrialRedemptionOverlay = null!;
    private ConfirmNonUrgentFreeTrialRedemptionOverlay _confirmNonUrgentFreeTrialRedemptionOverlay = null!;
    private InvalidVoucherOverlay _invalidVoucherOverlay = null!;
    private CytavanOverlay _redeemingVoucherOverlay = null!;
    private CytavanOverlay _startingFreeTrialOverlay = null!;
    private CytavanOverlay _freeTrialSuccessOverlay = null!;
    private CytavanOverlay _freeTrialErrorOverlay = null!;
    /// <summary>
    /// Game selected for the current route; OnParametersSetAsync throws instead of leaving it null
    /// once a version is known.
    /// </summary>
    private GameDetailsModel? _game;
    private GamePlatformRequestOverlay _gamePlatformRequestOverlay = null!;
    private CytavanOverlay _gameStartAlreadyActiveOverlay = null!;
    private CytavanOverlay _gameStartErrorOverlay = null!;
    private CytavanOverlay _cheatActivationErrorOverlay = null!;
    /// <summary>
    /// Overlays that may be absent; every use checks them for null first.
    /// </summary>
    private CytavanOverlay? _importantHintOverlay;
    private CytavanOverlay? _retiredReasonOverlay;
    private GameTileClientDto? _gameTile;
    /// <summary>
    /// Non-null while the mini tutorial should run. OnAfterRenderAsync starts it once and later
    /// only sets its step. Its presence also holds back the NPS survey.
    /// </summary>
    private GameMiniTutorial? _gameTutorial;
    private GuideSyncDto? _guide;
    private bool _hasSeenMiniTutorial;
    /// <summary>
    /// Target offered by the wrong game or wrong platform overlay after the trainer library reports
    /// a different game or platform than the one selected.
    /// </summary>
    private GameTileClientDto? _identifiedGameTile;
    private MiniTutorialOverlay _tutorialOverlay = null!;
    private SurveyOverlay? _npsSurveyOverlay;
    private TgvSyncDto? _version;
    private GameTgvListDto? _versionList;
    private string? _voucherRedemptionErrorMessage;
    /// <summary>
    /// Hours shown in the free premium confirmation, taken from the user's first voucher, or 0 when
    /// there is none.
    /// </summary>
    private int _voucherRedemptionRuntimeInHours;
    private CytavanOverlay _wrongGameOverlay = null!;
    private CytavanOverlay _wrongPlatformOverlay = null!;
    private int _freeTrialSuccessRuntimeInMinutes;
    /// <summary>
    /// True when at least one default request platform is missing from the game's supported
    /// platforms.
    /// </summary>
    private bool _canRequestPlatform;

    /// <summary>
    /// When true, attempts to log in even with an existing active game.
    /// </summary>
    [SupplyParameterFromQuery(Name = "override")] [Parameter] public bool OverrideActiveGame { get; set; }

    /// <summary>
    /// Supplied by an ancestor cascading value named CurrentUser; the code below reads it as set,
    /// and AuthProvider_OnUserUpdated replaces it.
    /// </summary>
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    [Parameter] public long GameId { get; set; }

    /// <summary>
    /// Optional route segment; OnParametersSetAsync falls back to all-cheats-tab when it is missing
    /// or names the guide tab for a game without a guide.
    /// </summary>
    [Parameter] public string? TargetTab { get; set; }

    /// <summary>
    /// Absent on the shortest route; OnParametersSetAsync then redirects so the page runs again
    /// with it set.
    /// </summary>
    [Parameter] public long? VersionId { get; set; }


    [Inject] private IAccountBasicInfoClientService _accountService { get; init; } = null!;
    [Inject] private IActiveGameService _activeGameService { get; init; } = null!;
    [Inject] private IClientService _clientService { get; init; } = null!;
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = null!;
    [Inject] private ClientTourService _clientTourService { get; init; } = null!;
    [Inject] private SyncDataService _dataService { get; init; } = null!;
    [Inject] private IGameClientService _gameClientService { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    [Inject] private ITrainerLibService _libService { get; init; } = null!;
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private ILogger<GameDetails> _logger { get; init; } = null!;
    [Inject] private NavigationManager _navManager { get; init; } = null!;
    [Inject] private UserProfileStorageService _userProfileStorageService { get; init; } = null!;

    /// <summary>
    /// Runs on every route change, including tab switches from MoveToAnotherTab, so all per-game
    /// state is rebuilt here on each pass.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Reset so that a guide from a previous pass cannot remain when the current game has none.
        _guide = null;

        // If no versionId is provided, redirect to the latest version
        if (!VersionId.HasValue)
        {
            var latestVersion = await _gameClientService.GetLastestVersionForGameAsync(GameId);
            // replace: true swaps the history entry, so Back does not land on the versionless URL
            // and redirect again.
            _navManager.NavigateTo($"/game-details/{GameId}/version/{latestVersion.Id}", forceLoad: false, replace: true);
            // The navigation supplies VersionId and triggers another parameter pass that does the
            // real loading.
            return;
        }

        // RegisterCallbacks unsubscribes first, so repeated parameter passes do not stack
        // duplicate handlers.
        RegisterCallbacks();

        _game = await _activeGameService.TrySelectGame(GameId, VersionId.Value, OverrideActiveGame);

        if (_game == null)
        {
            // Stopping here keeps the rest of the method from running against a null game.
            throw new InvalidOperationException($"Cannot select game #{GameId} with version #{VersionId}.");
        }

        // Kept as a set so the default-platform check below is a hash lookup for each entry.
        _supportedPlatformIds = _game.Platforms
            .Select(platform => platform.Id)
            .ToHashSet();

        // Example: defaults {A, B} with supported {A} gives true because B is missing; when every
        // default is supported there is nothing to request.
        _canRequestPlatform = GamePlatformRequestConstants.DefaultRequestPlatforms
            .Any(platformId => !_supportedPlatformIds.Contains((long)platformId));

        // Tile projection of the selected game for tile components; VersionId and
        // OverrideActiveGame stay at their defaults here.
        _gameTile = new GameTileClientDto()
        {
            Id = _game.Id,
            Name = _game.Name,
            CheatCount = _game.CheatCount,
            CoverUri = _game.CoverUri,
            IsFavorite = _game.IsFavorite,
            IsInstalled = _game.IsInstalled,
            GamePassStartDate = _game.GamePassStartDate,
            GamePassEndDate = _game.GamePassEndDate,
            IsRetired = _game.IsRetired,
        };

        _versionList = await _gameClientService.GetVersionsForGameAsync(GameId);

        // Read after TrySelectGame so these values belong to the game just selected.
        _version = _activeGameService.SelectedVersion;
        // Casts the numeric platform id to GamePlatforms; an id with no matching enum member
        // formats as its number.
        _platformName = ((GamePlatforms)_version.GamePlatformId).ToString();
        _cheats = _activeGameService.SelectedCheats;
        _cheatGroups = _activeGameService.SelectedCheatGroups;

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _userProfileStorageService.LoadAsync();
        _showCheatTypeIcons = userProfile.AppSettings.ShowCheatTypeIcons;
        _showCheatRecommendations = userProfile.AppSettings.DisplayCheatRecommendations;

        // Recommendation flags are cleared in place on the cheat objects when the user turned
        // recommendations off or registered before the recommendation start date, so no row
        // renders as recommended.
        if (!_showCheatRecommendations || CurrentUser.RegisterDate < _activeGameService.CheatRecommendationStartDate)
        {
            _cheats.ForEach(c => c.CheatData.IsRecommended = false);
        }

        _hasSeenMiniTutorial = userProfile.DontShowGameMiniTutorial;
        // Both flags are computed up front because the prompt chain below and the later survey
        // check depend on them.
        _shouldShowRetiredReasonOverlay = ShouldShowRetiredReasonOverlay(userProfile);
        _shouldOpenNpsSurveyOverlay = ShouldOpenNpsSurveyOverlay(localDb, userProfile);

        // Display retired reason if this is the first time the user saw the game page after it was retired
        if (!_clientTourService.IsUserOnTour && _shouldShowRetiredReasonOverlay && _retiredReasonOverlay != null)
        {
            await _retiredReasonOverlay.OpenAsync();
        }
        else if (!_clientTourService.IsUserOnTour && CurrentUser.FreeTrial is not null && !CurrentUser.FreeTrial.IsNotified)
        {
            // Open free trial overlay if free trial is urgent
            if (CurrentUser.FreeTrial.IsUrgent)
            {
                await _confirmUrgentFreeTrialRedemptionOverlay.OpenAsync();
            }
            else
            {
                await _confirmNonUrgentFreeTrialRedemptionOverlay.OpenAsync();
            }

            // Mark as notified
            await _accountService.UserFreeTrialMarkAsNotifiedAsync();
        }
        else if (!_hasSeenMiniTutorial)
        {
            // Only created here; OnAfterRenderAsync starts it once a render has produced its
            // overlay.
            _gameTutorial = new GameMiniTutorial(_localizer, _userProfileStorageService);
        }
        else if (!string.IsNullOrEmpty(_game?.Hint) && !localDb.RedHintsSeen.Contains(_game.Id) && !_clientTourService.IsUserOnTour && _hasSeenMiniTutorial && _importantHintOverlay != null)
        {
            // Set before opening so the NPS survey stays blocked until the hint is closed.
            _isImportantHintOverlayOpen = true;
            await _importantHintOverlay.OpenAsync();
        }

        if (!_playBtnAttribute.ContainsKey("id"))
        {
            _playBtnAttribute.Add("id", "play-btn-el");
        }

        // Maps the UI culture name to the language id used to pick guide translations.
        var languageId = ClientHelpers.MapLanguageCode(System.Globalization.CultureInfo.CurrentUICulture.Name);
        // When several guides belong to the game, only the first is used. Title and promotional
        // text fall back to the untranslated values when no translation for the language gives
        // one.
        if (localDb.Data?.Guides != null && localDb.Data.Guides.Any(g => g.GameId == GameId))
        {
            _guide = localDb.Data.Guides
                .Where(g => g.GameId == GameId)
                .Select(g => new GuideSyncDto
                {
                    Id = g.Id,
                    Title = g.Translations?.Where(gt => gt.LanguageId == languageId).Select(gt => gt.Title).FirstOrDefault() ?? g.Title,
                    PromotionalText = g.Translations?.Where(gt => gt.LanguageId == languageId).Select(gt => gt.PromotionalText).FirstOrDefault() ?? g.PromotionalText,
                    ThumbnailUri = AzureConstants.PrependCdnDomain(g.ThumbnailUri),
                })
                .FirstOrDefault();
        }

        // Example: a link to guide-tab for a game without a guide lands on all-cheats-tab instead
        // of an empty tab.
        if (TargetTab == null || (_guide == null && TargetTab == "guide-tab"))
        {
            TargetTab = "all-cheats-tab";
        }
    }

    /// <summary>
    /// Runs after every render, so tour and tutorial steps are reapplied each time. The tutorial is
    /// started only when it exists and is not yet active.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (_clientTourService.IsUserOnTour)
        {
            await _clientTourService.SetClientTourStepAsync(_jsRuntime);
        }
        else if (_gameTutorial != null)
        {
            if (!_gameTutorial.IsActive)
            {
                await _gameTutorial.StartAsync(_jsRuntime);
                await _tutorialOverlay.OpenAsync();
                // Rerenders because the overlay was opened after rendering; later renders with an
                // active tutorial only set the current step.
                StateHasChanged();
                // Records in analytics that the mini tutorial was displayed.
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionMiniTutorialDisplayed);
            }
            else
            {
                await _gameTutorial.SetStepAsync(_jsRuntime);
            }
        }

        // Retried after every render so a queued survey opens as soon as its blockers are gone.
        await OpenNpsSurveyOverlayIfQueuedAsync();
    }

    void IDisposable.Dispose()
    {
        // Unsubscribing stops the services from holding this component and calling its handlers
        // after disposal.
        CleanupCallbacks();
        GC.SuppressFinalize(this);
    }

    private void ChangeVersion(TgvSyncDto selectedVersion)
    {
        if (selectedVersion.Id == _version?.Id)
        {
            return;
        }

        // Picking the current version does nothing. Any other version reloads the whole app at the
        // new URL via forceLoad, unlike tab switches and the version redirect, which stay in-app.
        _navManager.NavigateTo($"/game-details/{selectedVersion.GameId}/version/{selectedVersion.Id}", forceLoad: true);
    }

    private async Task CheatUpdated(CheatUpdateType cheatUpdate)
    {
        /* Check for activated hotkey checkbox */
        switch (cheatUpdate)
        {
            case CheatUpdateType.CheckDisableHotkeys:
                // Hotkeys are disabled while any cheat row is being edited and enabled when none
                // is, before the update is forwarded.
                _activeGameService.DisableHotkeys(_cheats.Any(c => c.IsBeingEdited));
                break;
        }

        await _activeGameService.UpdateCheat(_jsRuntime, cheatUpdate);
    }

    private async Task PlayBtnClick()
    {
        if (_game == null)
        {
            return;
        }

        // One call both starts and stops the game; only the another-game-active result gets
        // feedback here, and other results are ignored.
        var result = await _activeGameService.StartStopGame(_jsRuntime, _game.Id);
        switch (result)
        {
            case GameStartError.AnotherGameIsActive:
                await _gameStartAlreadyActiveOverlay.OpenAsync();
                break;
        }
    }

    private static string GetVersionDisplay(TgvSyncDto version)
    {
        // Example: version 1.2 with Is64bit false displays as "1.2, 32 BIT".
        return $"{version.Version}, {(version.Is64bit ? "64 BIT" : "32 BIT")}";
    }

    private void RegisterCallbacks()
    {
        // Removing first makes registration idempotent; removing a handler that is not attached
        // leaves a C# event unchanged.
        CleanupCallbacks();
        _activeGameService.OnCheatActivationFailed += ActiveGame_OnCheatActivationFailed;
        _activeGameService.OnStateChanged += ActiveGame_OnStateChanged;
        _activeGameService.OnGameStartFailed += ActiveGame_OnGameStartFailed;
        _activeGameService.OnCheatsRefreshed += ActiveGame_OnCheatsRefreshed;
        _libService.OnGameIdentified += LibService_OnGameIdentified;
        _libService.OnPlatformIdentified += LibService_OnPlatformIdentified;
        _authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;
    }

    private void CleanupCallbacks()
    {
        _activeGameService.OnCheatActivationFailed -= ActiveGame_OnCheatActivationFailed;
        _activeGameService.OnStateChanged -= ActiveGame_OnStateChanged;
        _activeGameService.OnGameStartFailed -= ActiveGame_OnGameStartFailed;
        _activeGameService.OnCheatsRefreshed -= ActiveGame_OnCheatsRefreshed;
        _libService.OnGameIdentified -= LibService_OnGameIdentified;
        _libService.OnPlatformIdentified -= LibService_OnPlatformIdentified;
        _authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
    }

    private async void ActiveGame_OnGameStartFailed()
    {
        await _gameStartErrorOverlay.OpenAsync();
    }

    private async void ActiveGame_OnCheatActivationFailed(long cheatId, int errorCode)
    {
        // The localized text gets the cheat id, the error code and the game name (or an empty
        // string) as format arguments, in that order.
        _cheatActivationFailedErrorMessage = _localizer["auto_prepare_error_overlay_text", cheatId, errorCode, _game?.Name ?? string.Empty];
        await _cheatActivationErrorOverlay.OpenAsync();
    }

    private async void ActiveGame_OnStateChanged()
    {
        // InvokeAsync runs the rerender on the renderer's dispatcher, because the service may
        // raise this event outside it.
        await InvokeAsync(StateHasChanged);
    }

    private async void ActiveGame_OnCheatsRefreshed(List<CheatRowClientDto> updatedCheats, List<CheatGroupSyncDto> updatedCheatGroups)
    {
        _cheatGroups = updatedCheatGroups;
        _cheats = updatedCheats;
        // A cheat refresh completes a successful redemption, so the busy flag is cleared here.
        _activatingVoucher = false;
        await InvokeAsync(StateHasChanged);
    }

    private async void AuthProvider_OnUserUpdated(object source, UserDto user)
    {
        // Detects a free trial that has just appeared on the user; it must be computed before
        // CurrentUser is overwritten.
        var openFreeTrialOverlay = CurrentUser.FreeTrial == null && user.FreeTrial != null;
        CurrentUser = user;
        await InvokeAsync(StateHasChanged);

        if (openFreeTrialOverlay)
        {
            // Offers the newly granted free trial through the same path as a manual voucher
            // confirmation.
            await InvokeAsync(ConfirmVoucherRedemptionAsync);
        }
    }

    private async void LibService_OnGameIdentified(long gameId)
    {
        // A zero id means identification failed; the error is logged against the currently
        // selected game.
        if (gameId == 0)
        {
            _logger?.LogError("Failed to identify game while game {gameId} was selected.", _gameTile?.Id);
            return;
        }

        // The identified game is already selected, so there is nothing to report.
        if (gameId == _activeGameService.SelectedVersion?.GameId)
        {
            return;
        }

        var identifiedGame = await _gameClientService.GetGameDetailsAsync(gameId);
        if (identifiedGame == null)
        {
            _logger?.LogError("Game {gameId} identified but not found.", gameId);
            return;
        }

        var versions = await _gameClientService.GetVersionsForGameAsync(identifiedGame.Id);
        if (versions?.Versions == null)
        {
            _logger?.LogError("No versions found for game {gameId}.", identifiedGame.Id);
            return;
        }

        // Newest version on the currently selected platform, or newest of all versions when
        // nothing is selected. Example: versions created at t1 and t3 on that platform yield t3.
        var matchingVersion = versions.Versions
            .Where(v => _activeGameService.SelectedVersion == null || v.GamePlatformId == _activeGameService.SelectedVersion.GamePlatformId)
            .OrderByDescending(v => v.TimeCreated)
            .FirstOrDefault();

        if (matchingVersion == null)
        {
            _logger?.LogError("No version found for platform {platformId} for game {gameId}.",
                _activeGameService.SelectedVersion?.GamePlatformId, identifiedGame.Id);
            return;
        }

        // The tile carries the matched version and the override flag, matching the override query
        // parameter this page accepts.
        _identifiedGameTile = new GameTileClientDto
        {
            Id = identifiedGame.Id,
            Name = identifiedGame.Name,
            CheatCount = identifiedGame.CheatCount,
            CoverUri = identifiedGame.CoverUri,
            IsFavorite = identifiedGame.IsFavorite,
            IsInstalled = identifiedGame.IsInstalled,
            VersionId = matchingVersion.Id,
            OverrideActiveGame = true,
            IsRetired = identifiedGame.IsRetired,
        };

        await _wrongGameOverlay.OpenAsync();
        await InvokeAsync(StateHasChanged);
    }

    private async Task CloseWrongGameOverlay()
    {
        await _wrongGameOverlay.CloseAsync();
    }

    private async void LibService_OnPlatformIdentified(long platformId)
    {
        // A known platform and a loaded game tile are needed to look up versions.
        if (platformId == 0 || _gameTile == null || _gameTile.Id == 0)
        {
            _logger?.LogError("Failed to identify platform while game {gameId} was selected.", _gameTile?.Id);
            return;
        }

        if (platformId == _activeGameService.SelectedVersion?.GamePlatformId)
        {
            return;
        }

        var gameVersions = await _gameClientService.GetVersionsForGameAsync(_gameTile.Id);
        if (gameVersions?.Versions == null)
        {
            _logger?.LogError("No versions found for game {gameId}.", _gameTile.Id);
            return;
        }

        // Newest version of the current game on the identified platform.
        var versionToBeSelected = gameVersions.Versions
            .Where(v => v.GamePlatformId == platformId)
            .OrderByDescending(v => v.TimeCreated)
            .FirstOrDefault();

        if (versionToBeSelected == null)
        {
            _logger?.LogError("No versions found for platform {platformId} for game {gameId}.", platformId, _gameTile.Id);
            return;
        }

        // The current tile is labelled with the selected version's platform name, and the
        // identified tile below with the new platform's name.
        _gameTile.PlatformName = gameVersions.Platforms?
            .Where(p => p.Id == _activeGameService.SelectedVersion?.GamePlatformId)
            .Select(p => p.Name)
            .FirstOrDefault();

        _identifiedGameTile = new GameTileClientDto
        {
            Id = versionToBeSelected.GameId,
            VersionId = versionToBeSelected.Id,
            PlatformName = gameVersions.Platforms?
                .Where(p => p.Id == versionToBeSelected.GamePlatformId)
                .Select(p => p.Name)
                .FirstOrDefault(),
        };

        await _wrongPlatformOverlay.OpenAsync();
        await InvokeAsync(StateHasChanged);
    }

    private async Task CloseWrongPlatformOverlay()
    {
        await _wrongPlatformOverlay.CloseAsync();
        // Closing this overlay always moves to the identified version in-app, pushing a new
        // history entry.
        _navManager.NavigateTo($"/game-details/{_identifiedGameTile?.Id}/version/{_identifiedGameTile?.VersionId}", forceLoad: false, replace: false);
    }

    private async Task OnTutorialClose()
    {
        // Clearing the tutorial removes one survey blocker, so the queued survey is tried right
        // away.
        _gameTutorial = null;
        await OpenNpsSurveyOverlayIfQueuedAsync();
    }

    private async Task ConfirmVoucherRedemptionAsync()
    {
        // A free trial takes precedence over regular vouchers, and the notified mark is only sent
        // if it was not already set.
        if (CurrentUser.FreeTrial is not null)
        {
            // Open free trial overlay if free trial is urgent
            if (CurrentUser.FreeTrial.IsUrgent)
            {
                await _confirmUrgentFreeTrialRedemptionOverlay.OpenAsync();
            }
            else
            {
                await _confirmNonUrgentFreeTrialRedemptionOverlay.OpenAsync();
            }

            if (!CurrentUser.FreeTrial.IsNotified)
            {
                await _accountService.UserFreeTrialMarkAsNotifiedAsync();
            }
        }
        else
        {
            // Only the first voucher is considered; the runtime is 0 when the user has none.
            _voucherRedemptionRuntimeInHours = CurrentUser.Vouchers?.FirstOrDefault()?.RuntimeInHours ?? 0;
            await _confirmFreePremiumRedemptionOverlay.OpenAsync();
        }
    }

    private void CancelFreePremiumRedemption()
    {
        _activatingVoucher = false;
    }

    private async Task RefreshCheatsAsync()
    {
        // Uses the same first-voucher rule as the confirmation, and does nothing without a code.
        var voucherCode = CurrentUser.Vouchers?.FirstOrDefault()?.Code;
        if (string.IsNullOrWhiteSpace(voucherCode))
        {
            return;
        }

        _activatingVoucher = true;
        await _redeemingVoucherOverlay.OpenAsync();
        // Explicit rerender so the busy state shows while the redemption call is pending.
        StateHasChanged();

        var (_, errorCode) = await _accountService.RedeemVoucherAsync(voucherCode);

        if (!string.IsNullOrEmpty(errorCode))
        {
            // KeyNotFound gets a message naming the code. Any other code is split on dots and its
            // second segment parsed as a VoucherErrors name; for example, a code shaped X.Y parses
            // Y.
            if (errorCode == "KeyNotFound")
            {
                _voucherRedemptionErrorMessage = _localizer["my_account_voucher_redemption_error_msg", voucherCode];
            }
            else
            {
                var error = Enum.Parse<Client.Enums.VoucherErrors>(errorCode.Split('.')[1]);
                _voucherRedemptionErrorMessage = ErrorHelper.MapError(_localizer, error);
            }

            // On failure the redeeming overlay is replaced by the invalid voucher overlay, and
            // cheats are not refreshed.
            await _redeemingVoucherOverlay.CloseAsync();
            await _invalidVoucherOverlay.OpenAsync();
            return;
        }

        // Client updated their user data to contain the voucher data. Update user data to refresh state.
        await _authProvider.UpdateCurrentUser();
        // The analytics event records the redeemed code.
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionRedeemVoucher, $"Redeemed the following voucher: {voucherCode}");

        // The clients premium time has been updated to include the vouchers duration. Refresh the local session to unlock premium cheats.
        await _activeGameService.RefreshCheatsAsync();
        // Closing only after the refresh keeps the overlay up until the cheats have been reloaded
        // with the new premium time.
        await _redeemingVoucherOverlay.CloseAsync();
    }

    private async Task FreeTrialRefreshCheatsAsync()
    {
        // Redeems the free trial's own voucher; returns quietly when there is no free trial or no
        // code.
        var voucherCode = CurrentUser.FreeTrial?.Voucher.Code;
        if (string.IsNullOrWhiteSpace(voucherCode))
        {
            return;
        }

        _activatingVoucher = true;
        await _startingFreeTrialOverlay.OpenAsync();
        StateHasChanged();

        var (_, errorCode) = await _accountService.RedeemVoucherAsync(voucherCode);

        if (!string.IsNullOrEmpty(errorCode))
        {
            await _startingFreeTrialOverlay.CloseAsync();
            await _freeTrialErrorOverlay.OpenAsync();

            return;
        }

        // Runtime is stored in hours and shown in minutes. Example: 2 hours gives 120 and the
        // plural unit key.
        _freeTrialSuccessRuntimeInMinutes = (CurrentUser.FreeTrial?.Voucher.RuntimeInHours ?? 0) * 60;
        var runtimeLabel = _freeTrialSuccessRuntimeInMinutes == 1 ? "for_unit_minute" : "for_unit_minutes";
        // The unit label is localized first and then passed as the argument of the success text.
        _freeTrialSuccessOverlayText = _localizer["free_trial_success_text", _localizer[runtimeLabel, _freeTrialSuccessRuntimeInMinutes]];

        // Client updated their user data to contain the voucher data. Update user data to refresh state.
        await _authProvider.UpdateCurrentUser();
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionRedeemVoucher, $"Redeemed the following voucher: {voucherCode}");

        // The clients premium time has been updated to include the vouchers duration. Refresh the local session to unlock premium cheats.
        await _activeGameService.RefreshCheatsAsync();
        await _startingFreeTrialOverlay.CloseAsync();
        // The success overlay opens only after the refresh; closing it starts the mini tutorial.
        await _freeTrialSuccessOverlay.OpenAsync();
        StateHasChanged();
    }

    private async Task CloseFreeTrialSuccessOverlay()
    {
        await _freeTrialSuccessOverlay.CloseAsync();
        // A new tutorial is created after a successful free trial; OnAfterRenderAsync starts it on
        // the render that StateHasChanged triggers.
        _gameTutorial = new GameMiniTutorial(_localizer, _userProfileStorageService);
        StateHasChanged();
    }

    private async Task CloseFreeTrialErrorOverlay()
    {
        await _freeTrialErrorOverlay.CloseAsync();
        StateHasChanged();
    }

    private async Task NavigateToGuide(long guideId)
    {
        // In-app navigation to the guide page for the given id.
        _navManager.NavigateTo($"/guide-details/{guideId}");
    }

    private void MoveToAnotherTab(string gameDetailsTab)
    {
        // Tabs are route segments, so switching reruns OnParametersSetAsync; the override flag is
        // carried along in the query string.
        _navManager.NavigateTo($"/game-details/{GameId}/version/{VersionId}/target-tab/{gameDetailsTab}?override={OverrideActiveGame}", forceLoad: false);
    }

    private async Task ToggleContentSize()
    {
        // Example: collapsing the left panel records the content-expanded event name, and
        // expanding it records the content-collapsed name.
        _isLeftPanelCollapsed = !_isLeftPanelCollapsed;
        var action = _isLeftPanelCollapsed ? MatomoEventConstants.EventNameGameDetailsContentSizeExpanded : MatomoEventConstants.EventNameGameDetailsContentSizeCollapsed;
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionClickGameDetailsContentSizeButton, action);
    }

    private bool ShouldShowRetiredReasonOverlay(UserProfile userProfile)
    {
        // Both a retirement date and a reason text are required.
        if (_game?.RetiredDate == null || string.IsNullOrWhiteSpace(_game.RetiredReasonText))
        {
            return false;
        }

        // A game never visited counts as DateTime.MinValue, so any retirement is newer. Example:
        // retired after the last recorded visit shows the notice; a visit recorded after
        // retirement hides it.
        var lastGamePageVisit = userProfile.LastTimeGamePageVisited.GetValueOrDefault(GameId, DateTime.MinValue);
        return _game.RetiredDate > lastGamePageVisit;
    }

    private async Task CloseImportantHintOverlay()
    {
        if (_game == null)
        {
            return;
        }

        // The seen set is persisted so the hint does not open by itself on later visits; it is
        // saved only when the id is new.
        var localDb = await _dataService.LoadAsync();
        if (!localDb.RedHintsSeen.Contains(_game.Id))
        {
            localDb.RedHintsSeen.Add(_game.Id);
            await _dataService.SaveAsync(localDb);
        }

        if (_importantHintOverlay != null)
        {
            await _importantHintOverlay.CloseAsync();
        }

        // Clearing the flag unblocks the queued survey, which is tried immediately.
        _isImportantHintOverlayOpen = false;
        await OpenNpsSurveyOverlayIfQueuedAsync();
    }

    private async Task OpenImportantHintOverlay()
    {
        if (_importantHintOverlay == null)
        {
            return;
        }

        // Tracks the manual read in analytics and blocks the survey until the hint is closed
        // again.
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionReadImportantHint);
        _isImportantHintOverlayOpen = true;
        await _importantHintOverlay.OpenAsync();
    }

    private bool ShouldOpenNpsSurveyOverlay(LocalDb localDb, UserProfile userProfile)
    {
        // False when the synced data or its survey list is missing.
        var hasNpsSurveyAvailable = localDb.Data?.Surveys?.Any(survey => survey.Id == SurveyConstants.NPSSurveyId) ?? false;
        // Only free accounts qualify, and only when the survey exists in synced data and has
        // not been seen. RegisterDate must be before midnight UTC, NPSSurveyMinimumAccountAgeDays
        // days ago.
        if (CurrentUser!.AccountType != AccountTypes.Free || !hasNpsSurveyAvailable || userProfile.HasSeenNPSSurveyOverlay)
        {
            return false;
        }

        // Example: with a minimum age of 30 days, the registration must be earlier than midnight
        // UTC thirty days before today.
        return CurrentUser.RegisterDate < DateTime.UtcNow.Date.AddDays(-SurveyConstants.NPSSurveyMinimumAccountAgeDays);
    }

    private async Task OpenNpsSurveyOverlayIfQueuedAsync()
    {
        // Any blocker defers the survey; later renders and the tutorial and hint close handlers
        // retry.
        if (!_shouldOpenNpsSurveyOverlay || _isOpeningNpsSurveyOverlay || _clientTourService.IsUserOnTour || _gameTutorial != null || _isImportantHintOverlayOpen || _npsSurveyOverlay == null)
        {
            return;
        }

        _isOpeningNpsSurveyOverlay = true;

        try
        {
            var userProfile = await _userProfileStorageService.LoadAsync();

            _npsSurveyOverlay.SurveyId = SurveyConstants.NPSSurveyId;
            await _npsSurveyOverlay.OpenAsync();

            // The seen flag is saved after opening and the queue cleared, so later passes of
            // ShouldOpenNpsSurveyOverlay return false.
            userProfile.HasSeenNPSSurveyOverlay = true;
            await _userProfileStorageService.SaveAsync(userProfile);
            _shouldOpenNpsSurveyOverlay = false;
        }
        finally
        {
            // Releases the guard even when opening or saving throws.
            _isOpeningNpsSurveyOverlay = false;
        }
    }

    /// <summary>
    /// Cheat groups and rows bound by the markup; replaced wholesale on each parameter pass and on
    /// cheat refreshes.
    /// </summary>
    private List<CheatGroupSyncDto> _cheatGroups = new();
    private List<CheatRowClientDto> _cheats = new();
    private string _platformName = "";
    private string _freeTrialSuccessOverlayText = string.Empty;
    private HashSet<long> _supportedPlatformIds = [];

    private async Task CloseCheatActivationErrorOverlay()
    {
        // Reset so an earlier restart result does not carry over to the next time this overlay
        // opens.
        _isRestarting = false;
        await _cheatActivationErrorOverlay.CloseAsync();
    }

    private void RestartAsAdmin()
    {
        if (_game == null || _version == null)
        {
            return;
        }

        _isRestarting = true;
        // The flag is set first, then replaced by the result of the restart request.
        _isRestarting = _clientService.RestartAsAdmin(_game.Id, _version.Id);
    }

    private async Task OpenRetiredReasonOverlay()
    {
        if (_retiredReasonOverlay != null)
        {
            await _retiredReasonOverlay.OpenAsync();
        }
    }

    private async Task CloseRetiredReasonOverlay()
    {
        if (_retiredReasonOverlay != null)
        {
            await _retiredReasonOverlay.CloseAsync();
        }
    }

    private async Task OnRetiredReasonOverlayClose()
    {
        // Records a visit time for this game, which ShouldShowRetiredReasonOverlay compares with
        // the retirement date, so the notice is not shown again automatically.
        _shouldShowRetiredReasonOverlay = false;
        var userProfile = await _userProfileStorageService.LoadAsync();
        userProfile.LastTimeGamePageVisited[GameId] = DateTime.UtcNow;
        await _userProfileStorageService.SaveAsync(userProfile);
    }
}
