/*
 * Defines one lowercase, hyphenated string key for each of five account tabs, from billing info
 * through contact preferences.
 */
namespace Cytavan.Client.Data.Constants;
public static class MyAccountTabsConstants
{
    public const string BillingInfo = "billing-info";
    public const string PersonalInfo = "personal-info";
    public const string Premium = "premium";
    public const string VoucherRedemption = "voucher-redemption";
    public const string ContactPreferences = "contact-preferences";
}
