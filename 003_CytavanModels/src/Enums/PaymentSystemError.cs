/*
 * Implicit values 0 to 2, so BannedFromPurchase is also the default.
 */
namespace Cytavan.Models.Enums;

public enum PaymentSystemError
{
    BannedFromPurchase,
    HasOpenDispute,
    InvalidBillingInformation
}
