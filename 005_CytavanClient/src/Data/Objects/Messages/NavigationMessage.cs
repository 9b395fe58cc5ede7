/*
 * Holds a back flag, an optional target and a force-load flag; both flags default to false.
 */
namespace Cytavan.Client.Data.Objects.Messages
{
    internal class NavigationMessage
    {
        public bool GoBack { get; set; } = false;
        public string? Target { get; set; }
        public bool ForceLoad { get; set; } = false;
    }
}
