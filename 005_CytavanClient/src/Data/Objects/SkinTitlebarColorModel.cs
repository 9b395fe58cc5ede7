/*
 * Pairs a titlebar background color with an icon color; both required.
 */
using Microsoft.Maui.Graphics;

namespace Cytavan.Client.Data.Objects;
internal class SkinTitlebarColorModel
{
    public required Color BackgroundColor { get; set; }
    public required Color IconColor { get; set; }
}
