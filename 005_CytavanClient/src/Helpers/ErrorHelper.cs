/*
 * Turns account and voucher error codes into localized messages, using the enum's Type.Member name
 * as the resource key for codes that have a translation and a generic key for the rest.
 */
using Microsoft.Extensions.Localization;
using Cytavan.Client.Enums;
using Cytavan.Client.Extensions;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Helpers;

public static class ErrorHelper
{
    /// <summary>
    /// Only the listed AccountError members look up their own key, e.g. AccountError.WrongPassword;
    /// any other value, including undefined ones, falls back to the default error text.
    /// </summary>
    public static string MapError(IStringLocalizer localizer, AccountError error)
    {
        return error switch
        {
            AccountError.InvalidUsername or
                AccountError.UsernameAlreadyExists or
                AccountError.InvalidPassword or
                AccountError.UserNotFound or
                AccountError.UserAlreadyExists or
                AccountError.HwidAlreadyUsed or
                AccountError.HPAlreadyUsed or
                AccountError.WrongPassword or
                AccountError.NoInvite or
                AccountError.InviteUsedUp or
                AccountError.AgeCheckFailed =>
                localizer[error.GetFullName()],

            _ => localizer[ErrorConstants.DefaultError]
        };
    }

    /// <summary>
    /// Works the same way for vouchers; NoError also has its own key, and other values use
    /// VoucherErrors.Default.
    /// </summary>
    public static string MapError(IStringLocalizer localizer, VoucherErrors error)
    {
        return error switch
        {
            VoucherErrors.NoError or
                VoucherErrors.CodeNotApplicable or
                VoucherErrors.CodeAlreadyRedeemed or
                VoucherErrors.DiscountNotAvailable or
                VoucherErrors.GiftCardNotApplicable or
                VoucherErrors.GiftCardAlreadyRedeemed or
                VoucherErrors.CodeExpired or
                VoucherErrors.MaxCodeUsed or
                VoucherErrors.EndDateReached or
                VoucherErrors.CodeNotFound or
                VoucherErrors.CodeNotActive =>
                localizer[error.GetFullName()],

            _ => localizer["VoucherErrors.Default"]
        };
    }
}
