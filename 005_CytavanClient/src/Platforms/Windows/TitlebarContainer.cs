/*
 * Paints a Windows titlebar grid from a color kept in static fields, so the color can be set
 * before or after the grid exists. Only the most recently constructed instance is repainted, and
 * its Loaded handler reapplies the stored color.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Cytavan.Client.Data.Constants;

namespace Cytavan.Client.Platforms.Windows;
internal class TitlebarContainer : Grid
{
    private static TitlebarContainer? _titlebarInstance = null;
    private static Color _titlebarColor = SkinConstants.GetSkinTitlebarColors().BackgroundColor;

    public TitlebarContainer() : base()
    {
        _titlebarInstance = this;
        this.Loaded += TitlebarContainer_Loaded;
    }

    private void TitlebarContainer_Loaded(object sender, RoutedEventArgs e)
    {
        SetTitlebarColor(_titlebarColor);
    }

    public static void SetTitlebarColor(Color color)
    {
        _titlebarColor = color;

        // With no instance yet, the color is only stored and is applied later on Loaded.
        if (_titlebarInstance is not null)
            _titlebarInstance.Background = new SolidColorBrush(_titlebarColor.ToWindowsColor());
    }
}
