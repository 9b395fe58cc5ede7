/*
 * Keeps one selected game with its cheat rows and drives at most one running game through the
 * trainer. TrySelectGame loads the game's details and calls RefreshCheatsAsync, which rebuilds
 * SelectedCheats from the API cheats, the profile's favourites and custom values, and each cheat's
 * availability. StartStopGame starts the selected game or stops the active one. SwitchCheat is the
 * single path that changes a cheat in the trainer, and it works only while IsGameRunning.
 * ActiveGameTile marks the started game: it is set after a successful start and cleared in
 * StopGameAsync. Selection must come first, or a start returns Unspecified.
 */
using Microsoft.JSInterop;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Cheats;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Services;

/// <summary>
/// Holds the selected game, version and cheats, and starts, stops and drives one game at a time through the
/// trainer. Premium cheats stay locked for users without premium outside the game's free-cheat window.
/// </summary>
internal class ActiveGameService(IGameClientService gameClientService, SyncDataService dataService,
    UserProfileStorageService profileService, ITrainerLibService trainer, IUserStatisticsService statistics,
    CytavanClientAuthenticationStateProvider authProvider, ILogger<ActiveGameService>? logger = null) : IActiveGameService
{
    /// <summary>
    /// Built per service instance from a pooled HttpClient; the field initializer reads the
    /// primary-constructor parameter authProvider.
    /// </summary>
    private readonly CytavanApiGameClient _apiGameClient = new(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient(), authProvider);
    /// <summary>Cheats that were on when the game stopped; they are switched on again at the next start.</summary>
    private readonly HashSet<long> _cheatsToRestore = [];
    /// <summary>
    /// The last successfully loaded cheat response; a failed refresh leaves the previous one in
    /// place, and HasPremiumAccess reads its free-cheat dates.
    /// </summary>
    private CheatClientDto? _cheatInfo;
    /// <summary>Hotkeys switch cheats only while this is false (set while a row is being edited).</summary>
    private bool _hotkeysDisabled;

    /// <summary>
    /// Raised synchronously on the caller's thread; OnStateChanged follows most changes so the UI
    /// can re-render.
    /// </summary>
    public event IActiveGameService.StateChangedProc? OnStateChanged;
    public event IActiveGameService.GameStartFailedProc? OnGameStartFailed;
    public event IActiveGameService.GameStartStopProc? OnGameStartStop;
    public event IActiveGameService.CheatsRefreshedProc? OnCheatsRefreshed;
    public event IActiveGameService.CheatActivationFailedProc? OnCheatActivationFailed;

    /// <summary>
    /// Comes from the trainer, not from ActiveGameTile; SwitchCheat and RefreshCheatsAsync rely on
    /// this live value.
    /// </summary>
    public bool IsGameRunning => trainer.IsGameRunning;
    /// <summary>
    /// True only while StartStopGame loads and starts the trainer; the finally block resets it on
    /// every path.
    /// </summary>
    public bool IsGameActivating { get; private set; }
    /// <summary>
    /// Holds null! until the first successful TrySelectGame, which is why StartStopGame and
    /// RefreshCheatsAsync test it for null.
    /// </summary>
    public GameDetailsModel SelectedGame { get; private set; } = null!;
    public TgvSyncDto SelectedVersion { get; private set; } = null!;
    public List<CheatRowClientDto> SelectedCheats { get; private set; } = [];
    public List<CheatGroupSyncDto> SelectedCheatGroups { get; private set; } = [];
    public ActiveGameTileDto? ActiveGameTile { get; private set; }
    public DateTime CheatRecommendationStartDate { get; private set; }

    /// <summary>
    /// True only between a successful start and the stop of that game.
    /// </summary>
    public bool IsGameActive(long gameId) => ActiveGameTile?.GameId == gameId;

    /// <summary>
    /// Calling with no argument disables hotkeys; passing false enables them again.
    /// </summary>
    public void DisableHotkeys(bool disabled = true) => _hotkeysDisabled = disabled;

    /// <summary>An active game stays selected unless overrideActiveGame; an unknown version falls back to the newest.</summary>
    public async Task<GameDetailsModel> TrySelectGame(long gameId, long versionId, bool overrideActiveGame)
    {
        // Example: game 7 runs and the user opens game 9 without override, so the selection stays
        // on game 7 and is returned unchanged (null! before any selection).
        if (ActiveGameTile is not null && ActiveGameTile.GameId != gameId && !overrideActiveGame)
            return SelectedGame;

        var game = await gameClientService.GetGameDetailsAsync(gameId);
        if (game is null)
            return SelectedGame;

        SelectedGame = game;
        // Example: versionId 0 matches no version, so the version with the latest TimeCreated is
        // chosen.
        SelectedVersion = game.Versions.FirstOrDefault(v => v.Id == versionId) ?? game.Versions.MaxBy(v => v.TimeCreated)!;
        game.IsPrepareAutomatic = SelectedVersion.IsPrepareAutomatic;
        // Cleared on every successful selection, even of the same game, so the next start switches
        // no cheats on again.
        _cheatsToRestore.Clear();
        // Runs before OnStateChanged so listeners already see the new cheat rows.
        await RefreshCheatsAsync();
        OnStateChanged?.Invoke();
        return SelectedGame;
    }

    public async Task<GameStartError> StartStopGame(IJSRuntime jsRuntime, long gameId)
    {
        // Only one game can be active; a request for another game leaves the running one alone.
        if (ActiveGameTile is not null && ActiveGameTile.GameId != gameId)
            return GameStartError.AnotherGameIsActive;

        // A second call for the active game stops it and tracks the end event.
        if (ActiveGameTile is not null)
        {
            await StopGameAsync();
            await MatomoProviderJs.TrackEvent(jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionEndGame, gameId.ToString());
            return GameStartError.Success;
        }

        if (SelectedGame?.Id != gameId || SelectedVersion is null)
            return GameStartError.Unspecified;

        // Listeners are told before the trainer load, which may take a while.
        IsGameActivating = true;
        OnStateChanged?.Invoke();
        try
        {
            // The && evaluation skips StartGame when LoadTrainer fails; either failure raises
            // OnGameStartFailed and leaves no tile. All rows' cheat data are loaded, locked and
            // disabled ones included.
            if (!trainer.LoadTrainer(SelectedVersion, SelectedCheats.Select(c => c.CheatData)) || trainer.StartGame() != 0)
            {
                OnGameStartFailed?.Invoke();
                return GameStartError.Unspecified;
            }

            // The tile is created only after the trainer reports a started game.
            ActiveGameTile = new ActiveGameTileDto
            {
                GameId = gameId, VersionId = SelectedVersion.Id, Name = SelectedGame.Name, CoverUri = SelectedGame.CoverUri
            };
            await statistics.RecordGameStarted(gameId, PlatformName);
            // A snapshot of the rows to switch on again; SwitchCheat still skips rows that are now
            // LockedPremium or Disabled.
            foreach (var cheat in SelectedCheats.Where(c => _cheatsToRestore.Contains(c.CheatData.Id)).ToList())
                SwitchCheat(cheat, true);

            await MatomoProviderJs.TrackEvent(jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionStartGame, gameId.ToString());
            // Start sends the tile, and StopGameAsync sends null.
            OnGameStartStop?.Invoke(ActiveGameTile);
            return GameStartError.Success;
        }
        finally
        {
            IsGameActivating = false;
            OnStateChanged?.Invoke();
        }
    }

    public async Task UpdateCheat(IJSRuntime jsRuntime, CheatUpdateType cheatUpdate)
    {
        // Activation and custom-value cases match only when the cheat id is in SelectedCheats; the
        // favourite case saves the profile for any id. OnStateChanged fires in every case.
        switch (cheatUpdate)
        {
            case CheatUpdateType.Favorite favorite:
                var profile = await profileService.LoadAsync();
                if (favorite.IsFavorite) profile.FavoriteCheatIds.Add(favorite.CheatId);
                else profile.FavoriteCheatIds.Remove(favorite.CheatId);
                await profileService.SaveAsync(profile);
                if (FindCheat(favorite.CheatId) is { } row) row.IsFavorite = favorite.IsFavorite;
                await MatomoProviderJs.TrackEvent(jsRuntime, MatomoEventConstants.EventCategoryGameDetails,
                    favorite.IsFavorite ? MatomoEventConstants.EventActionFavoriteCheat : MatomoEventConstants.EventActionUnfavoriteCheat, favorite.CheatId.ToString());
                break;
            case CheatUpdateType.Activation activation when FindCheat(activation.CheatId) is { } activationRow:
                SwitchCheat(activationRow, activation.Activate);
                break;
            // The value is saved and put on the row even while no game runs; SwitchCheat applies
            // it at the next activation.
            case CheatUpdateType.CustomValue value when FindCheat(value.CheatId) is { } valueRow:
                var valueProfile = await profileService.LoadAsync();
                valueProfile.CustomValues[value.CheatId] = value.Value;
                await profileService.SaveAsync(valueProfile);
                valueRow.CustomValue = value.Value;
                // The pattern binds the trainer's result and takes the branch only for a nonzero
                // error.
                if (IsGameRunning && trainer.SetCheatValue(value.CheatId, value.Value) is var error and not 0)
                    Fail(valueRow, error);
                break;
        }

        OnStateChanged?.Invoke();
    }

    /// <summary>Reloads the selected version's cheats from the API; false when nothing was loaded.</summary>
    public async Task<bool> RefreshCheatsAsync(bool onlyIfGameInactive = false)
    {
        // With onlyIfGameInactive, nothing reloads while a game is active.
        if (SelectedVersion is null || (onlyIfGameInactive && ActiveGameTile is not null))
            return false;

        try
        {
            // On an exception the old _cheatInfo and rows stay, and false is returned.
            _cheatInfo = (await _apiGameClient.GetCheatsAsync(SelectedVersion.Id)).Result;
        }
        catch (Exception e)
        {
            logger?.LogWarning(e, "Loading the cheats of version {VersionId} failed.", SelectedVersion.Id);
            return false;
        }

        var profile = await profileService.LoadAsync();
        var localDb = await dataService.LoadAsync();
        // Collected from the old rows before they are replaced, so active cheats keep their state
        // across a refresh.
        var active = SelectedCheats.Where(c => c.RuntimeState == CheatRuntimeState.Active).Select(c => c.CheatData.Id).ToHashSet();

        // Hidden cheats are dropped and the rest are sorted by SortIndex. A row stays Active only
        // if its available state is Activatable, it was active before, and the game runs. Example:
        // an active premium cheat whose free window has closed comes back LockedPremium.
        SelectedCheats = (_cheatInfo.Cheats ?? []).Where(c => c.Status != CheatStatus.Hidden).OrderBy(c => c.SortIndex)
            .Select(c => new CheatRowClientDto
            {
                CheatData = c,
                IsFavorite = profile.FavoriteCheatIds.Contains(c.Id),
                CustomValue = profile.CustomValues.GetValueOrDefault(c.Id),
                RuntimeState = GetAvailableState(c) is var state && state == CheatRuntimeState.Activatable && active.Contains(c.Id) && IsGameRunning
                    ? CheatRuntimeState.Active : state
            }).ToList();
        var groupIds = SelectedCheats.Select(c => c.CheatData.CheatGroupId).ToHashSet();
        // Only the synced groups used by the new rows are kept; missing local data gives an empty
        // list.
        SelectedCheatGroups = localDb.Data?.CheatGroups?.Where(g => groupIds.Contains(g.Id)).ToList() ?? [];
        CheatRecommendationStartDate = _cheatInfo.CheatRecommendationStartDate;
        if (SelectedGame is not null)
            SelectedGame.PlatformUpdates = _cheatInfo.PlatformUpdates ?? [];

        OnCheatsRefreshed?.Invoke(SelectedCheats, SelectedCheatGroups);
        return true;
    }

    public Task DeactivateAllCheatsAsync()
    {
        // Rows in Activating pass this filter, but SwitchCheat returns early for any row that is
        // not Active; with no game running it changes nothing.
        foreach (var cheat in SelectedCheats.Where(c => c.RuntimeState is CheatRuntimeState.Active or CheatRuntimeState.Activating))
            SwitchCheat(cheat, false);
        return Task.CompletedTask;
    }

    private async Task StopGameAsync()
    {
        // The active ids are taken before deactivation turns those rows Activatable, and before
        // the trainer stops, because SwitchCheat does nothing once the game no longer runs.
        _cheatsToRestore.Clear();
        _cheatsToRestore.UnionWith(SelectedCheats.Where(c => c.RuntimeState == CheatRuntimeState.Active).Select(c => c.CheatData.Id));
        await DeactivateAllCheatsAsync();
        trainer.StopGame();
        await statistics.RecordGameStopped();
        ActiveGameTile = null;
        OnGameStartStop?.Invoke(null!);
    }

    /// <summary>Locked and disabled cheats, and cheats of a game that is not running, are left as they are.</summary>
    private void SwitchCheat(CheatRowClientDto cheat, bool activate)
    {
        // A row in ActivationFailed counts as inactive, so a new activation request tries it
        // again.
        if (!IsGameRunning || cheat.RuntimeState is CheatRuntimeState.LockedPremium or CheatRuntimeState.Disabled)
            return;

        var isActive = cheat.RuntimeState == CheatRuntimeState.Active;
        if (isActive == activate)
            return;

        // Sets an intermediate state from the resolver until the trainer answers.
        cheat.RuntimeState = CheatRuntimeStateResolver.ResolveStateForActivationRequest(cheat.RuntimeState,
            cheat.CheatData.IsScript, isActive, cheat.CheatData.PointerData?.Freeze == true);
        // The start of an activation is recorded before the trainer call, and the activation
        // itself only after it succeeds.
        if (activate)
            statistics.RecordCheatActivationStarted(SelectedGame.Id, cheat.CheatData.Id, PlatformName);
        var error = trainer.SetCheatActive(cheat.CheatData.Id, activate);
        if (error != 0)
        {
            Fail(cheat, error);
            return;
        }
        if (activate)
            statistics.RecordCheatActivated(SelectedGame.Id, cheat.CheatData.Id, PlatformName);

        cheat.RuntimeState = activate ? CheatRuntimeState.Active : CheatRuntimeState.Activatable;
        // The stored custom value is sent right after a successful activation; if that fails, the
        // row is marked ActivationFailed even though the activation worked.
        if (activate && cheat.CustomValue is not null && trainer.SetCheatValue(cheat.CheatData.Id, cheat.CustomValue) is var valueError and not 0)
            Fail(cheat, valueError);
    }

    /// <summary>
    /// The row stays ActivationFailed until another switch or refresh changes it.
    /// </summary>
    private void Fail(CheatRowClientDto cheat, int errorCode)
    {
        cheat.RuntimeState = CheatRuntimeState.ActivationFailed;
        OnCheatActivationFailed?.Invoke(cheat.CheatData.Id, errorCode);
    }

    /// <summary>
    /// Requires SelectedVersion to be set.
    /// </summary>
    private string PlatformName => GamePlatformHelper.GetPlatformName(SelectedVersion.GamePlatformId);

    private CheatRowClientDto? FindCheat(long cheatId) => SelectedCheats.FirstOrDefault(c => c.CheatData.Id == cheatId);

    private CheatRuntimeState GetAvailableState(CheatDataDto cheat)
    {
        // The checks run in order: inactive or display-only, then team-only, then premium.
        // Example: a Team cheat for a non-team user is Disabled, not LockedPremium.
        if (cheat.Status == CheatStatus.Inactive || cheat.IsDisplayOnly)
            return CheatRuntimeState.Disabled;
        if (cheat.Status == CheatStatus.Team && !CytavanClientAuthenticationStateProvider.IsTeamUser())
            return CheatRuntimeState.Disabled;
        if (cheat.Status == CheatStatus.Premium && !HasPremiumAccess())
            return CheatRuntimeState.LockedPremium;
        return CheatRuntimeState.Activatable;
    }

    private bool HasPremiumAccess()
    {
        var now = DateTime.UtcNow;
        // Team users count as premium. Without a loaded _cheatInfo the lifted comparison is false,
        // so no free access is given. Example: window start yesterday, end null, so everyone is
        // free.
        return CytavanClientAuthenticationStateProvider.IsPremiumUser() || CytavanClientAuthenticationStateProvider.IsTeamUser() ||
               (_cheatInfo?.FreeCheatsStartDate <= now && (_cheatInfo.FreeCheatsEndDate is null || _cheatInfo.FreeCheatsEndDate > now));
    }
}
