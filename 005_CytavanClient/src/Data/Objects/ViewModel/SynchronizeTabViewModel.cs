/*
 * Holds two sync toggles, automatic sync and profile cloud sync.
 */
namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class SynchronizeTabViewModel
    {
        public bool AutoSync { get; set; }
        public bool EnableProfileCloudSync { get; set; }
    }
}
