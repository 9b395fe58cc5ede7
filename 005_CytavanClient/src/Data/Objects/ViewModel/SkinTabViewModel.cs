/*
 * Holds the chosen skin name, starting at the default skin constant.
 */
using Cytavan.Client.Data.Constants;

namespace Cytavan.Client.Data.Objects.ViewModel;

public class SkinTabViewModel
{
    public string SkinInternalName { get; set; } = SkinNameConstants.DefaultSkinInternalName;
}
