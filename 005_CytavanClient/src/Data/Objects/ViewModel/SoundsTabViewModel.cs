/*
 * Holds the chosen sound package and volume; both start at their type defaults.
 */
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class SoundsTabViewModel
    {
        public SoundPackages SoundPackage { get; set; }

        public double Volume { get; set; }
    }
}
