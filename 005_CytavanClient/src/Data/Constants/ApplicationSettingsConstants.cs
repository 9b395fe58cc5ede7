/*
 * Defines the keys of the settings tabs and the internal names of the interface skins, plus a list
 * of skins that are marked archived. Other code compares stored skin names against these strings
 * by exact value, as the payment page's colour lookup does. Changing a value therefore changes
 * which saved profiles match it. The tab keys are const, so their values are compiled into any
 * code that uses them. The skin names are static readonly, so they are read at run time.
 */
namespace Cytavan.Client.Data.Constants;

public static class ApplicationSettingsConstants
{
    public const   string InterfaceTab                           = "interface-tab";
    public const   string PatchnoteTab                           = "patchnote-tab";
    public const   string DataExecutionPreventionTab             = "dep-tab";
    public const   string AboutTab                               = "about-tab";
    
    /// <summary>
    /// This is the initial SkinInternalName of InterfaceSettingsViewModel. The payment page's
    /// SkinColours has no branch for it, so this skin gets that class's default colours.
    /// </summary>
    public static readonly string DefaultSkinInternalName         = "default";
    public static readonly string ReverseCytavanSkinInternalName   = "hctilp";
    public static readonly string BlueSteelSkinInternalName       = "blue_steel";
    public static readonly string SapphireSunsetSkinInternalName  = "sapphire_sunset";
    public static readonly string BeeMovieSkinInternalName        = "bee";
    public static readonly string IsarwasserSkinInternalName      = "isarwasser";
    public static readonly string Polaris2025SkinInternalName     = "polaris_2025";                  
    public static readonly string GoldenDragonSkinInternalName    = "golden_dragon";
    public static readonly string Polaris24MaggySkinInternalName  = "p24_maggy";
    public static readonly string Polaris24SirOliviaSkinInternalName = "p24_olivia";
    public static readonly string Polaris24OmNomSkinInternalName  =  "p24_omnom";
    public static readonly string Polaris24RaySkinInternalName    =  "p24_ray";
    public static readonly string Polaris24UltrabotSkinInternalName =  "p24_ultrabot";
    public static readonly string WakeUpSamuraiSkinInternalName   = "wake_up_samurai";
    /// <summary>
    /// SkinColours has no branch for this name either, so a profile using it also gets the default
    /// payment colours.
    /// </summary>
    public static readonly string Holiday2024SkinInternalName     = "holiday_2024";


    /// <summary>
    /// A list containing all skinInternalNames, marked as archived.
    /// </summary>
    public static readonly List<string> ArchivedSkins = new()
                                                        {
                                                            Polaris24MaggySkinInternalName, 
                                                            Polaris24SirOliviaSkinInternalName, 
                                                            Polaris24OmNomSkinInternalName,
                                                            Polaris24RaySkinInternalName,
                                                            Polaris24UltrabotSkinInternalName
                                                        };
}
