using Cytavan.Models;
using Cytavan.Models.Cheats;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>
/// The trainer engine: it loads one game version's trainer, starts that game and switches its cheats and values
/// in the running process. Results are 0 on success, otherwise an error code.
/// </summary>
public interface ITrainerLibService
{
    /// <summary>The game (id) the started process was identified as; 0 when it could not be identified.</summary>
    event Action<long>? OnGameIdentified;

    /// <summary>The platform (id) the started game runs on; 0 when it could not be identified.</summary>
    event Action<long>? OnPlatformIdentified;

    bool IsGameRunning { get; }

    bool LoadTrainer(TgvSyncDto version, IEnumerable<CheatDataDto> cheats);

    int StartGame();

    void StopGame();

    int SetCheatActive(long cheatId, bool active);

    int SetCheatValue(long cheatId, string value);
}
