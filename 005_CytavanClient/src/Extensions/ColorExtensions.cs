/*
 * Converts a MAUI color into a Windows.UI color by reading its RGBA bytes and rebuilding it in
 * ARGB order.
 */
using Windows.UI;

namespace Cytavan.Client.Extensions;

/// <summary>
/// Extension methods for <see cref="Microsoft.Maui.Graphics.Color"/>
/// </summary>
internal static class ColorExtensions
{
    public static Color ToWindowsColor(this Microsoft.Maui.Graphics.Color color)
    {
        color.ToRgba(out byte red, out byte green, out byte blue, out byte alpha);

        return Color.FromArgb(alpha, red, green, blue);
    }
}
