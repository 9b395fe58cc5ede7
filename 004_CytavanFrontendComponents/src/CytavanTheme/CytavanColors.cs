namespace Cytavan.FrontendComponents.CytavanTheme
{
    /// <summary>
    /// InputOutline reuses ActionDisabled, and OverlayDark is DarkBlueDarken (0B, 16, 32 = 11, 22,
    /// 50) at 0.8 opacity.
    /// </summary>
    public static class CytavanColors
    {
        // --- Base Colors ---
        public const string None = "none";
        public const string White = "#FFFFFF";

        // --- Primary Colors ---
        public const string Primary = "#78E037"; // Lime Green
        /// <summary>
        /// Same hex as DarkBlue but its own constant, so changing one leaves the other.
        /// </summary>
        public const string BoxLightColor = "#101B3B"; // Blue Dark

        // --- Background Colors ---
        public const string DarkBlue = "#101B3B";
        public const string DarkBlueDarken = "#0B1632";
        public const string DarkBlueLighten = "#1A274A";

        // --- Secondary Colors ---
        public const string SkyBlue = "#41B2F8"; // Sky Blue
        public const string WarningColor = "#D0B02D"; // Gelb für Warnungen
        public const string ErrorColor = "#E75151"; // Rot

        // --- Elements ---
        public const string ActionDisabled = "#5F6B87"; // Blue Gray
        public const string DividerColor = "#304777";

        // --- Tints ---
        public const string OverlayDark = "rgba(11, 22, 50, 0.8)";

        // --- Custom States ---
        public const string InputOutline = ActionDisabled;
        public const string ListItemHover = "#2D3B5F";

        // --- Text ---
        public const string TextGrayColor = "#8990A2";

        // --- Misc ---
        public const string GrayImageBgColor = "#525B76"; // für Bildhintergründe
    }
}
