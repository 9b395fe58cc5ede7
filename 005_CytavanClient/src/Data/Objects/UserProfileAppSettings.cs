/*
 * Holds the user's app preferences as a MessagePack object, which UserProfile nests under its key
 * 0. The constructor gives every member a default except PreferredPaymentMethod, which starts
 * null.
 */
using MessagePack;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Helpers;
using Cytavan.Models.User;
using System.Globalization;

namespace Cytavan.Client.Data.Objects;

[MessagePackObject]
public class UserProfileAppSettings
{
    [MessagePack.Key(0)]
    public SoundPackages SoundPackage { get; set; }

    [MessagePack.Key(1)]
    public Languages Language { get; set; }

    [MessagePack.Key(2)]
    public bool AutoSync { get; set; }

    [MessagePack.Key(3)]
    public double Volume { get; set; }

    [MessagePack.Key(4)]
    public string SkinInternalName { get; set; }

    [MessagePack.Key(5)]
    public bool EnableProfileCloudSync { get; set; }

    [MessagePack.Key(6)]
    public string? PreferredPaymentMethod { get; set; }

    [MessagePack.Key(7)]
    public bool PrefersAutoPrepare { get; set; }

    [MessagePack.Key(8)]
    public bool PrefersReducedMotion { get; set; }

    [MessagePack.Key(9)]
    public bool ShowCheatTypeIcons { get; set; }

    [MessagePack.Key(10)]
    public bool DisplayCheatRecommendations { get; set; }

    public UserProfileAppSettings()
    {
        SoundPackage = SoundPackages.Default;
        // The current UI culture name, for example a name such as fr-FR, is passed to
        // ClientHelpers.MapLanguageCode, and the number it returns is cast straight to Languages.
        Language = (Languages)ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        AutoSync = true;
        // Volume is a double and starts at 100.
        Volume = 100;
        // The skin starts at the same default constant that SkinTabViewModel uses.
        SkinInternalName = SkinNameConstants.DefaultSkinInternalName;
        EnableProfileCloudSync = true;
        PrefersAutoPrepare = true;
        PrefersReducedMotion = false;
        ShowCheatTypeIcons = false;
        DisplayCheatRecommendations = true;
    }
}
