namespace Cytavan.Client.Data.Enums;

/// <summary>Using Active GamePatch Registry to handle disable/enable changes.</summary>
internal enum CheatDisableChangeTypes
{
    /// <summary>Last Position of Registry when <see cref="ActiveGameService.SetAllCheatsDisableStateAsync"/>.</summary>
    DisableAll = 0,

    /// <summary>Position 1 on failed activation -> ActivationFailed.
    /// Position 1 when available -> Activatable.
    /// Position 1 when forbidden by premiumMembership -> LockedPremium.</summary>
    EnableInitial,

    /// <summary>Position 2 if ACTIVE.</summary>
    ActivatedCheat,

    /// <summary>Position = Should be enabled Position. Likely 1 / EnableInitial.
    /// Position 0 on DisableAll.</summary>
    DeactivatedCheat,
}
