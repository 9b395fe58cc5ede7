/*
 * Holds optional search placeholder and no-results texts, together with a required background
 * color and a required icon color for the title bar.
 */
using Windows.UI;

namespace Cytavan.Client.Data.Objects.Messages
{
    internal class TitleBarUpdateMessage
    {
        public string? SearchPlaceholderText { get; set; }
        public string? NoResultsText { get; set; }
        public required Color BackgroundColor { get; set; }
        public required Color IconColor { get; set; }
    }
}
