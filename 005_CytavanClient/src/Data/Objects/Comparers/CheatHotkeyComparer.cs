using System.Collections.Generic;

namespace Cytavan.Client.Data.Objects.Comparers
{
    /// <summary>
    /// Sorts virtual-key codes for display. The categories don't overlap, so the order of the
    /// checks below sets the rank. {0x41, 0x70, 0x11, 0x10} sorts to 0x11, 0x10, 0x70, 0x41.
    /// </summary>
    internal class CheatHotkeyComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            // VK_CONTROL (0x11), VK_LCONTROL (0xA2), VK_RCONTROL (0xA3): ctrl-keys first
            if (IsCtrlKey(x) && IsCtrlKey(y))
                return x <= y ? -1 : 1;
            // Only one key of the pair is Ctrl here, so it wins whatever its code. The same holds
            // at each later step.
            if (IsCtrlKey(x))
                return -1;
            if (IsCtrlKey(y))
                return 1;

            // VK_SHIFT (0x10), VK_LSHIFT (0xA0), VK_RSHIFT (0xA1): shift-keys second
            if (IsShiftKey(x) && IsShiftKey(y))
                return x <= y ? -1 : 1;
            if (IsShiftKey(x))
                return -1;
            if (IsShiftKey(y))
                return 1;

            // VK_MENU (0x12), VK_LMENU (0xA4), VK_RMENU (0xA5): alt-keys third
            if (IsAltKey(x) && IsAltKey(y))
                return x <= y ? -1 : 1;
            if (IsAltKey(x))
                return -1;
            if (IsAltKey(y))
                return 1;

            // VK_INSERT (0x2D), VK_SNAPSHOT (0x2C), VK_HOME (0x24),
            // VK_END (0x23), VK_PRIOR (0x21), VK_NEXT (0x22): extended keys fourth
            if (IsExtendedKey(x) && IsExtendedKey(y))
                return x <= y ? -1 : 1;
            if (IsExtendedKey(x))
                return -1;
            if (IsExtendedKey(y))
                return 1;

            // VK_F1–VK_F24 (0x70–0x87): function keys fifth
            if (IsFunctionKey(x) && IsFunctionKey(y))
                return x <= y ? -1 : 1;
            if (IsFunctionKey(x))
                return -1;
            if (IsFunctionKey(y))
                return 1;

            // VK_A–VK_Z (0x41–0x5A): letters sixth
            if (IsLetterKey(x) && IsLetterKey(y))
                return x <= y ? -1 : 1;
            if (IsLetterKey(x))
                return -1;
            if (IsLetterKey(y))
                return 1;

            // VK_0–VK_9 (0x30–0x39): numbers seventh
            if (IsNumberKey(x) && IsNumberKey(y))
                return x <= y ? -1 : 1;
            if (IsNumberKey(x))
                return -1;
            if (IsNumberKey(y))
                return 1;

            // VK_LEFT–VK_DOWN (0x25–0x28): arrow keys eighth
            if (IsArrowKey(x) && IsArrowKey(y))
                return x <= y ? -1 : 1;
            if (IsArrowKey(x))
                return -1;
            if (IsArrowKey(y))
                return 1;

            // VK_NUMPAD0–VK_NUMPAD9 (0x60–0x69): numpad keys last
            if (IsNumpadKey(x) && IsNumpadKey(y))
                return x <= y ? -1 : 1;
            if (IsNumpadKey(x))
                return -1;
            if (IsNumpadKey(y))
                return 1;

            // Keys in none of the categories sort after all categorised keys, by ascending code.
            return x <= y ? -1 : 1;
        }

        // VK_CONTROL (0x11), VK_LCONTROL (0xA2), VK_RCONTROL (0xA3)
        private static bool IsCtrlKey(int key) => key == 0x11 || key == 0xA2 || key == 0xA3;

        // VK_SHIFT (0x10), VK_LSHIFT (0xA0), VK_RSHIFT (0xA1)
        private static bool IsShiftKey(int key) => key == 0x10 || key == 0xA0 || key == 0xA1;

        // VK_MENU (0x12), VK_LMENU (0xA4), VK_RMENU (0xA5)
        private static bool IsAltKey(int key) => key == 0x12 || key == 0xA4 || key == 0xA5;

        // VK_A–VK_Z (0x41–0x5A)
        private static bool IsLetterKey(int key) => key >= 0x41 && key <= 0x5A;

        // VK_0–VK_9 (0x30–0x39)
        private static bool IsNumberKey(int key) => key >= 0x30 && key <= 0x39;

        // VK_F1–VK_F24 (0x70–0x87)
        private static bool IsFunctionKey(int key) => key >= 0x70 && key <= 0x87;

        // VK_INSERT (0x2D), VK_SNAPSHOT (0x2C), VK_HOME (0x24),
        // VK_END (0x23), VK_PRIOR (0x21), VK_NEXT (0x22)
        private static bool IsExtendedKey(int key) => key == 0x2D || key == 0x2C || key == 0x24 || key == 0x23 || key == 0x21 || key == 0x22;

        // VK_LEFT–VK_DOWN (0x25–0x28)
        private static bool IsArrowKey(int key) => key >= 0x25 && key <= 0x28;

        // VK_NUMPAD0–VK_NUMPAD9 (0x60–0x69)
        private static bool IsNumpadKey(int key) => key >= 0x60 && key <= 0x69;
    }
}
