using Windows.UI;
using Cytavan.Client.Data.Objects.Messages;

namespace Cytavan.Client.Data.Constants;

/// <summary>The title bar's colours per skin. Only the standard theme's colours are known, so every skin, and no skin, gets them.</summary>
internal static class SkinConstants
{
    private static readonly Dictionary<string, SkinTitleBarColors> ColorsBySkin = [];

    private static readonly SkinTitleBarColors DefaultColors = new()
    {
        BackgroundColor = Color.FromArgb(0xFF, 0x10, 0x1B, 0x3B),
        IconColor = Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF)
    };

    public static SkinTitleBarColors GetSkinTitlebarColors(string? skinInternalName = null) =>
        skinInternalName is not null && ColorsBySkin.TryGetValue(skinInternalName, out var colors) ? colors : DefaultColors;
}
