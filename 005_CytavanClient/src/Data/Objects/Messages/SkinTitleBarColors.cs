/*
 * Pairs a required background color with a required icon color, both Windows.UI.Color values.
 */
using Windows.UI;

namespace Cytavan.Client.Data.Objects.Messages
{
    internal class SkinTitleBarColors
    {
        public required Color BackgroundColor { get; set; }
        public required Color IconColor { get; set; }
    }
}
