/*
 * Carries the interface settings as a mutable set of properties: sound package, language id, the
 * two sync flags, skin name and volume. Only SkinInternalName starts at a non-default value, the
 * default skin name. The flags start false and the numbers start at zero.
 */
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class InterfaceSettingsViewModel
    {
        public SoundPackages SoundPackage                                  { get; set; }
        public long          LanguageId                                    { get; set; }
        public bool          AutoSync                                      { get; set; }
        public string        SkinInternalName                              { get; set; } = ApplicationSettingsConstants.DefaultSkinInternalName;
        public double        Volume                                        { get; set; }
        public bool          EnableProfileCloudSync                        { get; set; }
    }
}
