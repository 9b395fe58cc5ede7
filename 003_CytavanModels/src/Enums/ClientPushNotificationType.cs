/*
 * Numbers six notification kinds from 1 to 6, leaving 0 without a name.
 */
namespace Cytavan.Models.Enums;

public enum ClientPushNotificationType
{
    FreeTrialBoosterAvailable = 1,
    PurchaseCompletedSuccessfully = 2,
    BannerUpdated = 3,
    ClientUpdateAvailable = 4,
    ReloadClientUser = 5,
    ReloadClientCheats = 6
}
