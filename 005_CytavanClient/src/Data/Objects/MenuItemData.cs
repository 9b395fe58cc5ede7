/*
 * Describes one menu entry by label and icon name, with an optional callback, an optional relative
 * navigation target and a spinner flag.
 */
namespace Cytavan.Client.Data.Objects
{
    public class MenuItemData
    {
        /// <summary>
        /// This parameterless form leaves Label and IconName at default! until they are set.
        /// </summary>
        public MenuItemData() {}
        public MenuItemData(string label, string iconName, Action? action, string? relativeNavigationUri = null, bool showSpinner = false)
        {
            Label = label;
            IconName = iconName;
            Action = action;
            RelativeNavigationUri = relativeNavigationUri;
            ShowSpinner = showSpinner;
        }
        public string Label { get; set; } = default!;
        public string IconName { get; set; } = default!;
        public bool ShowSpinner { get; set; } = false;
        public Action? Action { get; set; }
        public string? RelativeNavigationUri { get; set; }
    }
}
