/*
 * Converts hotkey strings to virtual-key code sets, produces display names for them, and compares
 * a required hotkey with the keys being pressed. Hotkeys are stored as ';'-separated hex codes,
 * and names come from a resource table keyed by the hex code. HotkeysEqual treats Shift, Ctrl and
 * Alt specially, pairing each side-specific or general modifier in the required set with the same
 * code in the pressed set and removing both forms before comparing what is left.
 */
using System.Resources;
using System.Globalization;
using Cytavan.Client.Data.Objects.Comparers;

namespace Cytavan.Client.Helpers;

internal static class KeyHelpers
{
    /// <summary>
    /// Resource names are uppercase hex codes such as "41"; a missing entry falls back to "0x41" in
    /// TranslateHotkeyDisplay.
    /// </summary>
    private static readonly ResourceManager _rm = new("Cytavan.Client.Resources.Hotkeys.Mapping", typeof(KeyHelpers).Assembly);

    /// <summary>
    /// For example "10;41" gives {0x10, 0x41}; repeated codes collapse, and an empty or non-hex
    /// segment, such as one left by a trailing ';', makes int.Parse throw.
    /// </summary>
    public static HashSet<int> HotkeyStringToKeyList(string hotkeys)
    {
        if (string.IsNullOrEmpty(hotkeys))
        {
            return [];
        }

        return [.. hotkeys.Split(';').Select(k => int.Parse(k, NumberStyles.HexNumber))];
    }

    public static List<string> TranslateHotkeyDisplay(string keyCodes)
    {
        if (string.IsNullOrEmpty(keyCodes))
        {
            return [];
        }

        return TranslateHotkeyDisplay(HotkeyStringToKeyList(keyCodes));
    }

    public static List<string> TranslateHotkeyDisplay(IEnumerable<int> vkCodes)
    {
        if (!vkCodes.Any())
        {
            return [];
        }

        // Sorting a copy leaves the caller's collection untouched and gives the display order set
        // by CheatHotkeyComparer.
        var sortedKeyCodes = vkCodes.ToList();
        sortedKeyCodes.Sort(new CheatHotkeyComparer());

        return [.. sortedKeyCodes.Select(k => _rm.GetString(k.ToString("X2"), CultureInfo.CurrentUICulture) ?? $"0x{k:X2}")];
    }

    /// <summary>
    /// The VirtualKeyStates for the SHIFT, CONTROL and MENU (ALT) keys represent the keys as well but do not distingish between left and right side.
    /// On key up the VirtualKeyStates will represent side specific keys (i.e. VK_RSHIFT instead of just VK_SHIFT, VK_RCONTROL instead of just VK_CONTROL etc.)
    /// Because of this the HotkeysEqual method removes side specific keys in this situation, using the mapping dictionaries below.
    /// </summary>
    private static readonly Dictionary<int, int> _sideSpecificToGeneralKeysMap = new()
    {
        { (int)VirtualKeyStates.VK_LSHIFT, (int)VirtualKeyStates.VK_SHIFT },
        { (int)VirtualKeyStates.VK_RSHIFT, (int)VirtualKeyStates.VK_SHIFT },
        { (int)VirtualKeyStates.VK_LCONTROL, (int)VirtualKeyStates.VK_CONTROL },
        { (int)VirtualKeyStates.VK_RCONTROL, (int)VirtualKeyStates.VK_CONTROL },
        { (int)VirtualKeyStates.VK_LMENU, (int)VirtualKeyStates.VK_MENU },
        { (int)VirtualKeyStates.VK_RMENU, (int)VirtualKeyStates.VK_MENU },
    };

    /// <summary>
    /// Used when the required key is the general modifier: both side-specific codes are cleared
    /// along with it.
    /// </summary>
    private static readonly Dictionary<int, List<int>> _generalToSideSpecificKeysMap = new()
    {
        { (int)VirtualKeyStates.VK_SHIFT, [(int)VirtualKeyStates.VK_LSHIFT, (int)VirtualKeyStates.VK_RSHIFT] },
        { (int)VirtualKeyStates.VK_CONTROL, [(int)VirtualKeyStates.VK_LCONTROL, (int)VirtualKeyStates.VK_RCONTROL] },
        { (int)VirtualKeyStates.VK_MENU, [(int)VirtualKeyStates.VK_LMENU, (int)VirtualKeyStates.VK_RMENU] },
    };

    /// <summary>
    /// Modifiers are checked before the final set comparison. Example: required {0xA0 left Shift,
    /// 0x41} and pressed {0x10, 0xA0, 0x41}: the left Shift check removes 0xA0 and 0x10 from both,
    /// leaving {0x41} on each side, so the result is true. A required modifier missing from the
    /// pressed set returns false at once, and extra pressed keys make SetEquals fail.
    /// </summary>
    public static bool HotkeysEqual(HashSet<int> requiredKeys, HashSet<int> pressedKeys)
    {
        var requiredKeysCopy = requiredKeys.ToHashSet();
        var pressedKeysCopy = pressedKeys.ToHashSet();

        // Copy of the two sets are created so the referenced sets don't get modified in this method

        if (!HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_LSHIFT, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_RSHIFT, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_SHIFT, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_LCONTROL, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_RCONTROL, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_CONTROL, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_LMENU, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_RMENU, requiredKeysCopy, pressedKeysCopy) ||
            !HotkeyCheckSideSpecificKey(VirtualKeyStates.VK_MENU, requiredKeysCopy, pressedKeysCopy))
        {
            return false;
        }

        return requiredKeysCopy.SetEquals(pressedKeysCopy);
    }

    /// <summary>
    /// Returns false only when the key is required but not pressed; otherwise it returns true,
    /// having removed the key and its related forms from both sets when both contain it. These
    /// removals are why HotkeysEqual works on copies.
    /// </summary>
    private static bool HotkeyCheckSideSpecificKey(VirtualKeyStates key, HashSet<int> requiredKeys, HashSet<int> pressedKeys)
    {
        if (_sideSpecificToGeneralKeysMap.TryGetValue((int)key, out var generalKey))
        {
            // Side specific key was found
            if (requiredKeys.Contains((int)key))
            {
                if (pressedKeys.Contains((int)key))
                {
                    // Remove side and non-side specific key
                    requiredKeys.Remove((int)key);
                    requiredKeys.Remove(generalKey);
                    pressedKeys.Remove((int)key);
                    pressedKeys.Remove(generalKey);
                }
                else
                {
                    // Hotkeys not equal
                    return false;
                }
            }
        }
        else
        {
            if (_generalToSideSpecificKeysMap.TryGetValue((int)key, out var sideSpecificKeys))
            {
                if (requiredKeys.Contains((int)key))
                {
                    if (pressedKeys.Contains((int)key))
                    {
                        // Remove side and non-side specific key
                        requiredKeys.Remove((int)key);
                        pressedKeys.Remove((int)key);
                        foreach (var sideSpecificKey in sideSpecificKeys)
                        {
                            requiredKeys.Remove(sideSpecificKey);
                            pressedKeys.Remove(sideSpecificKey);
                        }
                    }
                    else
                    {
                        // Hotkeys not equal
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Windows virtual-key codes for the general and left/right Shift, Ctrl and Alt keys.
    /// </summary>
    private enum VirtualKeyStates
    {
        VK_SHIFT = 0x10,
        VK_CONTROL = 0x11,
        VK_MENU = 0x12,
        VK_LSHIFT = 0xA0,
        VK_RSHIFT = 0xA1,
        VK_LCONTROL = 0xA2,
        VK_RCONTROL = 0xA3,
        VK_LMENU = 0xA4,
        VK_RMENU = 0xA5,
    }
}
