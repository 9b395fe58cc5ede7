using Microsoft.JSInterop;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Models;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>Service with main purpose of starting and stopping games via frontend.</summary>
internal interface IActiveGameService
{
    /// <summary>
    /// These delegate types back the events below. Plain delegates run each handler in turn on the
    /// raising thread, and a handler that throws stops the ones after it.
    /// </summary>
    public delegate void StateChangedProc();
    /// <summary>
    /// Takes no arguments, so handlers learn nothing about why the process failed to start.
    /// </summary>
    public delegate void GameStartFailedProc();
    /// <summary>
    /// Start and stop both pass only the tile, so nothing in the signature says which of the two
    /// happened.
    /// </summary>
    public delegate void GameStartStopProc(ActiveGameTileDto game);
    /// <summary>
    /// Passes cheat rows and cheat groups together, matching SelectedCheats and
    /// SelectedCheatGroups, so a handler can update both at once.
    /// </summary>
    public delegate void CheatsRefreshedProc(List<CheatRowClientDto> updatedCheats, List<CheatGroupSyncDto> updatedCheatGroups);
    /// <summary>
    /// errorCode is a raw int, not an enum; cheatId names the cheat that is now in
    /// ActivationFailed.
    /// </summary>
    public delegate void CheatActivationFailedProc(long cheatId, int errorCode);

    /// <summary>Event fired when the state has changed.</summary>
    event StateChangedProc? OnStateChanged;

    /// <summary>Event that is fired when the game start has failed.
    /// Considered as when the game process couldn't be started.</summary>
    event GameStartFailedProc? OnGameStartFailed;

    /// <summary>Event that is fired when the game is started or stopped.</summary>
    event GameStartStopProc? OnGameStartStop;

    /// <summary>Fired when all cheats are freshly checked the disabled state ignored version.</summary>
    event CheatsRefreshedProc? OnCheatsRefreshed;

    /// <summary>Fired when a cheat failed activation but was available.
    /// The <see cref="CheatRuntimeState"/> of that cheat has changed to <see cref="CheatRuntimeState.ActivationFailed"/>.</summary>
    event CheatActivationFailedProc? OnCheatActivationFailed;

    /// <summary>Trying to update the <see cref="ActiveGameService.SelectedGame"/> <see cref="ActiveGameService.SelectedVersion"/> and <see cref="ActiveGameService.SelectedCheats"/>
    /// by recalling the logic from <see cref="ActiveGameService.SelectGameVersionAndLoadCheatsAsync"/>.
    /// <para/>Should this logic not work because of misconceived conditions Notify that the game has stopped runnning and recheck to be sure if the game is still running or not.</summary>
    Task<GameDetailsModel> TrySelectGame(long gameId, long versionId, bool overrideActiveGame);

    /// <summary>Method to Start or Stop the game and do all neccessary work for that.
    /// ¹Start the game. Turn Active Cheats back on.
    /// ²Stop the game. Clean up processes and locked files. Turn Active Cheats off.</summary>
    /// <returns>Success or error state.</returns>
    Task<GameStartError> StartStopGame(IJSRuntime jsRuntime, long gameId);

    /// <summary>Enables/Activates or disables/deactivates a cheat.</summary>
    Task UpdateCheat(IJSRuntime jsRuntime, CheatUpdateType cheatUpdate);

    /// <summary>Refresh all cheats of a game version.</summary>
    /// <returns>Were all cheats updated.</returns>
    Task<bool> RefreshCheatsAsync(bool onlyIfGameInactive = false);

    /// <summary>Determines if the game with the specified Id is the currently active 'SelectedGame'.</summary>
    bool IsGameActive(long gameId);

    /// <summary>Disables all hotkeys during input or listening on hotkeys</summary>
    void DisableHotkeys(bool disabled = true);

    /// <summary>Game Runnning status tracked by the <see cref="ProcessManager"/>.</summary>
    bool IsGameRunning { get; }

    /// <summary>Current activity status of the start and stop game command for the <see cref="SelectedGame"/>.<br/>
    /// Executes special logic. Like monitoring the elapsed time to not execute too often.</summary>
    bool IsGameActivating { get; }

    /// <summary>Property containing all information about the currently selected game to play or play with.</summary>
    GameDetailsModel SelectedGame { get; }

    /// <summary>The selected GameVersion that contains all necessary information</summary>
    TgvSyncDto SelectedVersion { get; }

    /// <summary>The cheats for the active gameVersion that are always refreshed on Start.Stop action.</summary>
    List<CheatRowClientDto> SelectedCheats { get; }

    /// <summary>The cheat groups for the active gameVersion that are always refreshed on Start.Stop action.</summary>
    List<CheatGroupSyncDto> SelectedCheatGroups { get; }

    /// <summary>The contains all the game information like which cheats are activated, which patch is active and of course, which game is running.</summary>
    ActiveGameTileDto? ActiveGameTile { get; }

    /// <summary>Timer that is start when the start update cheat command is executed.
    /// If start date is passed on second or further starts, it is showing the recommendation.</summary>
    DateTime CheatRecommendationStartDate { get; }

    /// <summary>Deactivates all activated cheats if any are activated.</summary>
    Task DeactivateAllCheatsAsync();
}
