/*
 * Holds the four advanced-tab toggles, which match by name the flags in UserProfileAppSettings.
 */
using Cytavan.Client.Data.Constants;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class AdvancedTabViewModel
    {
        public bool PrefersAutoPrepare { get; set; }

        public bool PrefersReducedMotion { get; set; }

        public bool ShowCheatTypeIcons { get; set; }

        public bool DisplayCheatRecommendations { get; set; }
    }
}
