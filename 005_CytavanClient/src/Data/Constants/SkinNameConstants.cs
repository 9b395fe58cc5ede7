namespace Cytavan.Client.Data.Constants;

/// <summary>Skin internal names as the shell compares them; the names shared with the settings come from ApplicationSettingsConstants.</summary>
public static class SkinNameConstants
{
    public static readonly string DefaultSkinInternalName = ApplicationSettingsConstants.DefaultSkinInternalName;
    public static readonly string Holiday2024SkinInternalName = ApplicationSettingsConstants.Holiday2024SkinInternalName;
    public static readonly string LuminescentSkinInternalName = "luminescent";
    public static readonly string GoldenDragonSkinInternalName = ApplicationSettingsConstants.GoldenDragonSkinInternalName;
    public static readonly string WakeUpSamuraiSkinInternalName = ApplicationSettingsConstants.WakeUpSamuraiSkinInternalName;
    public static readonly string Polaris24MaggySkinInternalName = ApplicationSettingsConstants.Polaris24MaggySkinInternalName;
    public static readonly string Polaris24SirOliviaSkinInternalName = ApplicationSettingsConstants.Polaris24SirOliviaSkinInternalName;
    public static readonly string Polaris24OmNomSkinInternalName = ApplicationSettingsConstants.Polaris24OmNomSkinInternalName;
    public static readonly string Polaris24RaySkinInternalName = ApplicationSettingsConstants.Polaris24RaySkinInternalName;
    public static readonly string Polaris24UltrabotSkinInternalName = ApplicationSettingsConstants.Polaris24UltrabotSkinInternalName;

    /// <summary>Skins whose home is the archived view.</summary>
    public static readonly List<string> ArchivedSkins = ApplicationSettingsConstants.ArchivedSkins;

    /// <summary>Skins whose stylesheet brings a background of its own for pages other than home and pricing.</summary>
    public static readonly List<string> SecondaryBackgroundSkins = [LuminescentSkinInternalName];
}
