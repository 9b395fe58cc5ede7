// Stand-in for the trainer engine that injects cheats into a running game process (not available here): it keeps
// the loaded trainer, a "running" game (no process) and the cheats' switches and values in memory.
using System.Globalization;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Cheats;
using Cytavan.Models.Enums;

namespace TrainerLib;

public class TrainerLibService : ITrainerLibService
{
    public const int ErrorNoTrainer = 1, ErrorGameNotRunning = 2, ErrorUnknownCheat = 3, ErrorNotSwitchable = 4, ErrorValueOutOfRange = 5;

    private readonly object _lock = new();
    private TgvSyncDto? _version;
    private Dictionary<long, CheatDataDto> _cheats = [];
    private readonly HashSet<long> _active = [];
    private readonly Dictionary<long, string> _values = [];

    public event Action<long>? OnGameIdentified;
    public event Action<long>? OnPlatformIdentified;

    public bool IsGameRunning { get; private set; }

    public bool LoadTrainer(TgvSyncDto version, IEnumerable<CheatDataDto> cheats)
    {
        lock (_lock)
        {
            if (IsGameRunning) return false;
            _version = version;
            _cheats = cheats.ToDictionary(c => c.Id);
            _active.Clear();
            _values.Clear();
            return true;
        }
    }

    public int StartGame()
    {
        lock (_lock)
        {
            if (_version is null) return ErrorNoTrainer;
            IsGameRunning = true;
        }
        OnGameIdentified?.Invoke(_version.GameId);
        OnPlatformIdentified?.Invoke(_version.GamePlatformId);
        return 0;
    }

    public void StopGame()
    {
        lock (_lock)
        {
            IsGameRunning = false;
            _active.Clear();
        }
    }

    public int SetCheatActive(long cheatId, bool active)
    {
        lock (_lock)
        {
            var error = Check(cheatId, out var cheat);
            if (error != 0) return error;
            if (cheat.IsDisplayOnly) return ErrorNotSwitchable;
            if (active) _active.Add(cheatId); else _active.Remove(cheatId);
            return 0;
        }
    }

    /// <summary>Numeric values must lie within the cheat's custom (or data) minimum and maximum.</summary>
    public int SetCheatValue(long cheatId, string value)
    {
        lock (_lock)
        {
            var error = Check(cheatId, out var cheat);
            if (error != 0) return error;
            var pointer = cheat.PointerData;
            if (pointer is not null && pointer.DataType <= PointerDataType.Double && double.TryParse(value, CultureInfo.InvariantCulture, out var number))
            {
                if (double.TryParse(pointer.CustomValueMin ?? pointer.DataMin, CultureInfo.InvariantCulture, out var min) && number < min) return ErrorValueOutOfRange;
                if (double.TryParse(pointer.CustomValueMax ?? pointer.DataMax, CultureInfo.InvariantCulture, out var max) && number > max) return ErrorValueOutOfRange;
            }
            _values[cheatId] = value;
            return 0;
        }
    }

    private int Check(long cheatId, out CheatDataDto cheat)
    {
        cheat = null!;
        if (_version is null) return ErrorNoTrainer;
        if (!IsGameRunning) return ErrorGameNotRunning;
        return _cheats.TryGetValue(cheatId, out cheat!) ? 0 : ErrorUnknownCheat;
    }
}
