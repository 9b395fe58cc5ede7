namespace Cytavan.Client.Data.Objects;

/// <summary>A change to one cheat, handed to IActiveGameService.UpdateCheat; the case says what changed.</summary>
public abstract record CheatUpdateType
{
    /// <summary>Marks the cheat as a favourite, or takes the mark away.</summary>
    public sealed record Favorite(long CheatId, bool IsFavorite) : CheatUpdateType;

    /// <summary>Switches the cheat on or off in the running game.</summary>
    public sealed record Activation(long CheatId, bool Activate) : CheatUpdateType;

    /// <summary>Sets the cheat's value, kept as the user's custom value.</summary>
    public sealed record CustomValue(long CheatId, string Value) : CheatUpdateType;

    /// <summary>A row started or stopped editing; the hotkeys follow.</summary>
    public sealed record CheckDisableHotkeys : CheatUpdateType;
}
