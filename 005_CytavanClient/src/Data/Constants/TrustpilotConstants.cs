namespace Cytavan.Client.Data.Constants;

/// <summary>When the rate-us overlay may show, in whole UTC days, and after how many displays it offers the opt-out.</summary>
public static class TrustpilotConstants
{
    public static readonly int FirstDisplayAfterDays = 7;
    public static readonly int PauseDisplayDays = 14;
    public static readonly int TimesDontShowButtonHidden = 2;
}
