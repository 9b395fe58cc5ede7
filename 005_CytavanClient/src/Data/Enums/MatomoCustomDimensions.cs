/*
 * Matomo custom dimension numbers; SubscriptionType shares AccountStatus's value 4.
 */
namespace Cytavan.Client.Data.Enums;

public enum MatomoCustomDimensions
{
    Skin = 1,
    Language = 2,
    SidebarState = 3,
    AccountStatus = 4,
    SubscriptionType = AccountStatus
}
