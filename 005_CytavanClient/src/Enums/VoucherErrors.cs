/*
 * Voucher redemption error codes with explicit values 0 to 15, where several alias names reuse
 * earlier values.
 */
namespace Cytavan.Client.Enums;

public enum VoucherErrors
{
    VoucherHasNoItemsLinked = 0,
    VoucherIsInvalid = 1,
    VoucherCannotBeRedeemedByUser = 2,
    VoucherCannotBeRedeemedForCurrency = 3,
    VoucherCannotBeRedeemedForMembership = 4,
    VoucherIsInactive = 5,
    VoucherReachedMaximumUsages = 6,
    VoucherCannotBeRedeemedByPremium = 7,
    VoucherAlreadyRedeemedByUser = 8,
    VoucherFromGroupAlreadyRedeemedByUser = 9,
    CannotReserveItemVoucher = 10,
    MembershipCheaperThanDiscount = 11,
    /// <summary>
    /// Each alias from here shares the value of the member it names, so CodeNotFound equals
    /// VoucherIsInvalid (1) and ToString may return either name.
    /// </summary>
    CodeNotFound = VoucherIsInvalid,
    CodeNotApplicable = VoucherCannotBeRedeemedByUser,
    GiftCardNotApplicable = VoucherCannotBeRedeemedForMembership,
    CodeNotActive = VoucherIsInactive,
    MaxCodeUsed = VoucherReachedMaximumUsages,
    CodeAlreadyRedeemed = VoucherAlreadyRedeemedByUser,
    GiftCardAlreadyRedeemed = VoucherFromGroupAlreadyRedeemedByUser,
    DiscountNotAvailable = MembershipCheaperThanDiscount,
    CodeExpired = 12,
    EndDateReached = 13,
    /// <summary>
    /// NoError is 14, not zero; VoucherHasNoItemsLinked holds zero, so a default value reads as
    /// that error.
    /// </summary>
    NoError = 14,
    Default = 15
}
