namespace Cytavan.Client.Data.Enums;

/// <summary>
/// Members have no explicit values, so they number from 0. Inserting one shifts every later value,
/// and Disabled is the default.
/// </summary>
public enum CheatRuntimeState
{
    /// <summary>Not available because the GameVersion doesn't support it.</summary>
    Disabled,

    /// <summary>Never Activated or Deactivated.
    /// Can be set on Initial Registry Load or after deactivation.</summary>
    Activatable,

    /// <summary>Currently Active. Can also be set on initial Registry Load.</summary>
    Active,

    /// <summary>Activating.</summary>
    Activating,

    /// <summary>Deactivating.</summary>
    Deactivating,

    /// <summary>Was active, but activation failed.</summary>
    ActivationFailed,

    /// <summary>Locked because a cheat is not free.</summary>
    LockedPremium,
}
