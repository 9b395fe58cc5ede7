/*
 * Turns a skin's internal name into the colour strings a pricing page uses. The fields start with
 * a default palette. The constructor compares the name with the skin-name constants in a fixed
 * order, overwrites some of the fields for the first match and then returns. An unknown or null
 * name matches no branch and keeps every default. No branch changes LogoColor, so it stays "dark"
 * unless a caller assigns it.
 */
using Cytavan.Client.Data.Constants;

namespace Cytavan.Client.Pages.PricingPages;

public class SkinColours
{
    /// <summary>
    /// These are the defaults. A branch that leaves a field unset keeps the value here; for
    /// example, Polaris2025 ends with ErrorColor "#E75151".
    /// </summary>
    public string TertiaryColor = "#0B1632";
    public string GreyColor = "#5F6B87";
    public string FontColor = "#FFF";
    public string ErrorColor = "#E75151";
    /// <summary>
    /// Unlike the other fields this is not a hex code, and the constructor never overwrites it.
    /// </summary>
    public string LogoColor = "dark";
    
    /// <summary>
    /// The == checks are ordinal and case-sensitive string comparisons, so a name in a different
    /// case falls through to the defaults.
    /// </summary>
    public SkinColours(string skinInternalName)
    {
        // Each matching branch returns at once, so later checks never run and the first match
        // alone decides the palette.
        if (skinInternalName == SkinNameConstants.ReverseCytavanSkinInternalName)
        {
            TertiaryColor = "#31412D";
            GreyColor = "#1B2419";
            ErrorColor = "#FFFF04";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.BlueSteelSkinInternalName)
        {
            TertiaryColor = "#222435";
            GreyColor = "#000000";
            ErrorColor = "#FBC6C6";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.SapphireSunsetSkinInternalName)
        {
            TertiaryColor = "#496A8D";
            GreyColor = "#1B2835";
            FontColor = "#EFF3F7";
            ErrorColor = "#270000";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.BeeMovieSkinInternalName)
        {
            TertiaryColor = "#30261D";
            GreyColor = "#1D1711";
            FontColor = "#FFF3D7";
            ErrorColor = "#A2F4F3";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.IsarwasserSkinInternalName)
        {
            TertiaryColor = "#02574C";
            GreyColor = "#012C26";
            FontColor = "#FFF3EB";
            ErrorColor = "#590000";
            return;
        }
        
        // There is no ErrorColor line here, so this skin keeps the default "#E75151".
        if (skinInternalName == SkinNameConstants.Polaris2025SkinInternalName)
        {
            TertiaryColor = "#FFD338";
            GreyColor = "#807A63";
            FontColor = "#070707";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.GoldenDragonSkinInternalName)
        {
            TertiaryColor = "#164582";
            GreyColor = "#C5DFFC";
            ErrorColor = "#050000";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.Polaris24MaggySkinInternalName)
        {
            TertiaryColor = "#F2C9E4";
            GreyColor = "#191919";
            FontColor = "#191919";
            ErrorColor = "#4E0504";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.Polaris24SirOliviaSkinInternalName)
        {
            TertiaryColor = "#1E4037";
            GreyColor = "#0D3027";
            FontColor = "#8BF5F5";
            ErrorColor = "#60F33F";
            return;
        }
        
        // GreyColor and ErrorColor are both set to "#2D223A" in this branch, and FontColor keeps
        // "#FFF".
        if (skinInternalName == SkinNameConstants.Polaris24OmNomSkinInternalName)
        {
            TertiaryColor = "#B372AE";
            GreyColor = "#2D223A";
            ErrorColor = "#2D223A";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.Polaris24RaySkinInternalName)
        {
            TertiaryColor = "#0169FC";
            GreyColor = "#123366";
            FontColor = "#71ACFE";
            ErrorColor = "#F6E755";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.Polaris24UltrabotSkinInternalName)
        {
            TertiaryColor = "#F2A35E";
            GreyColor = "#623E1E";
            FontColor = "#405858";
            ErrorColor = "#9C3636";
            return;
        }

        // Two skin names share this one palette through the ||.
        if (skinInternalName == SkinNameConstants.WakeUpSamuraiSkinInternalName ||
            skinInternalName == SkinNameConstants.CrimsonDesertSkinInternalName)
        {
            TertiaryColor = "#100000";
            GreyColor = "#E6C1AF";
            FontColor = "#F6DED2";
            ErrorColor = "#E67F7F";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.LetsScreamSkinInternalName)
        {
            TertiaryColor = "#0A0F14";
            GreyColor = "#647069";
            FontColor = "#C5C5C5";
            return;
        }
        
        // These are the same tertiary and grey values as the branch above, but without the
        // FontColor override, so the text stays "#FFF".
        if (skinInternalName == SkinNameConstants.LunarBaseSkinInternalName)
        {
            TertiaryColor = "#0A0F14";
            GreyColor = "#647069";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.OldeRealmsSkinInternalName)
        {
            TertiaryColor = "#0A0F14";
            GreyColor = "#6B7C20";
            return;
        }
        
        if (skinInternalName == SkinNameConstants.HighSeasSkinInternalName)
        {
            TertiaryColor = "#0A0F14";
            GreyColor = "#5E6E7A";
            return;
        }
        
        // As the last check this branch needs no return; a name that reaches this point and does
        // not match keeps the defaults.
        if (skinInternalName == SkinNameConstants.GoldenLightSkinInternalName)
        {
            TertiaryColor = "#0A0F14";
            GreyColor = "#647069";
            FontColor = "#C5C5C5";
        }
    }
}
