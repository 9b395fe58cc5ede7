namespace Cytavan.Client.Data.Constants;

/// <summary>Skin internal names as the shell compares them; the names shared with the settings come from ApplicationSettingsConstants.</summary>
public static class SkinNameConstants
{
    public static readonly string DefaultSkinInternalName = ApplicationSettingsConstants.DefaultSkinInternalName;
    public static readonly string Holiday2024SkinInternalName = ApplicationSettingsConstants.Holiday2024SkinInternalName;
    public static readonly string LuminescentSkinInternalName = "luminescent";
    public static readonly string TidesSkinInternalName = "tides";

    /// <summary>Skins whose stylesheet brings a background of its own for pages other than home and pricing.</summary>
    public static readonly List<string> SecondaryBackgroundSkins = [LuminescentSkinInternalName];
}
