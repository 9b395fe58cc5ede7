/*
 * Gathers skin internal names so that shell code compares against one set of strings. Most fields
 * alias ApplicationSettingsConstants, and a few are literals declared only here. These are static
 * readonly fields, so they are initialized in declaration order when the class is first used. A
 * list field can therefore use only names declared above it.
 */
namespace Cytavan.Client.Data.Constants;

/// <summary>Skin internal names as the shell compares them; the names shared with the settings come from ApplicationSettingsConstants.</summary>
public static class SkinNameConstants
{
    /// <summary>
    /// Aliasing the settings constants keeps one spelling per skin. A stored setting compared
    /// against these fields matches as long as both sides come from ApplicationSettingsConstants.
    /// </summary>
    public static readonly string DefaultSkinInternalName = ApplicationSettingsConstants.DefaultSkinInternalName;
    public static readonly string Holiday2024SkinInternalName = ApplicationSettingsConstants.Holiday2024SkinInternalName;
    /// <summary>
    /// This one is a literal, unlike its aliased neighbours. SecondaryBackgroundSkins reads it
    /// during initialization, so it must stay declared above that list.
    /// </summary>
    public static readonly string LuminescentSkinInternalName = "luminescent";
    public static readonly string GoldenDragonSkinInternalName = ApplicationSettingsConstants.GoldenDragonSkinInternalName;
    public static readonly string WakeUpSamuraiSkinInternalName = ApplicationSettingsConstants.WakeUpSamuraiSkinInternalName;
    public static readonly string ReverseCytavanSkinInternalName = ApplicationSettingsConstants.ReverseCytavanSkinInternalName;
    public static readonly string BlueSteelSkinInternalName = ApplicationSettingsConstants.BlueSteelSkinInternalName;
    public static readonly string SapphireSunsetSkinInternalName = ApplicationSettingsConstants.SapphireSunsetSkinInternalName;
    public static readonly string BeeMovieSkinInternalName = ApplicationSettingsConstants.BeeMovieSkinInternalName;
    public static readonly string IsarwasserSkinInternalName = ApplicationSettingsConstants.IsarwasserSkinInternalName;
    public static readonly string Polaris2025SkinInternalName = ApplicationSettingsConstants.Polaris2025SkinInternalName;
    public static readonly string Polaris24MaggySkinInternalName = ApplicationSettingsConstants.Polaris24MaggySkinInternalName;
    public static readonly string Polaris24SirOliviaSkinInternalName = ApplicationSettingsConstants.Polaris24SirOliviaSkinInternalName;
    public static readonly string Polaris24OmNomSkinInternalName = ApplicationSettingsConstants.Polaris24OmNomSkinInternalName;
    public static readonly string Polaris24RaySkinInternalName = ApplicationSettingsConstants.Polaris24RaySkinInternalName;
    public static readonly string Polaris24UltrabotSkinInternalName = ApplicationSettingsConstants.Polaris24UltrabotSkinInternalName;

    /// <summary>Skins whose home is the archived view.</summary>
    public static readonly List<string> ArchivedSkins = ApplicationSettingsConstants.ArchivedSkins;
    /// <summary>
    /// These literals have no source in ApplicationSettingsConstants. If a skin's stored name
    /// changes, the change must be repeated here by hand, since nothing links the two.
    /// </summary>
    public static readonly string CrimsonDesertSkinInternalName = "crimson_desert";
    public static readonly string LetsScreamSkinInternalName = "lets_scream";
    public static readonly string LunarBaseSkinInternalName = "lunar_base";
    public static readonly string OldeRealmsSkinInternalName = "olde_realms";
    public static readonly string HighSeasSkinInternalName = "high_seas";
    public static readonly string GoldenLightSkinInternalName = "golden_light";
    public static readonly string TidesSkinInternalName = "tides";

    /// <summary>Skins whose stylesheet brings a background of its own for pages other than home and pricing.</summary>
    public static readonly List<string> SecondaryBackgroundSkins = [LuminescentSkinInternalName];
}
