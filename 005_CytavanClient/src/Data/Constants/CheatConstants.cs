/*
 * Holds fixed cheat-related settings: a custom-hotkey limit, two 2000 ms timings, a script
 * cheat-type code and a group ID.
 */
namespace Cytavan.Client.Data.Constants;

class CheatConstants
{
    public static readonly int CustomHotkeyLimit = 3;
    public static readonly int PointerAutoDeactivateDelayMs = 2000;
    public static readonly uint CheatTypeScript = 1;
    public static readonly long ActivateFirstCheatGroupId = 7;
    public static readonly int ActivationFailureDisplayDurationMs = 2000;

    public CheatConstants()
    {
    }
}
