namespace Cytavan.Client.Data.Enums;

/// <summary>Result of a game start attempt.</summary>
public enum GameStartError
{
    /// <summary>Game start execution was successful.</summary>
    Success,

    /// <summary>Another game is already active.</summary>
    AnotherGameIsActive,

    /// <summary>Nothing was specified so this would be it.</summary>
    Unspecified,
}
