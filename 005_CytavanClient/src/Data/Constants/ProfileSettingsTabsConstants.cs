/*
 * Identifiers of the profile settings tabs and the active-tab CSS class.
 */
namespace Cytavan.Client.Data.Constants;

public static class ProfileSettingsTabsConstants
{
    public const string PublicProfile = "public-profile";
    public const string PersonalInformation = "personal-information";
    public const string Premium = "premium";
    public const string VoucherRedemption = "voucher-redemption";

    /// <summary>
    /// Same value as ApplicationSettingsTabsConstants.ActiveTabClass.
    /// </summary>
    public const string ActiveTabClass = "active-setting-tab";
}
