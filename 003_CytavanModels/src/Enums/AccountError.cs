/*
 * Lists account error codes with fixed numbers, where several names are aliases of earlier values
 * and so share a number.
 */
namespace Cytavan.Models.Enums;

public enum AccountError
{
    NoError = 0,
    InvalidUsername = 1,
    InvalidEmail = 2,
    UsernameTaken = 3,
    EmailTaken = 4,
    UserNotFound = 5,
    InvalidPassword = 6,
    AccountInactive = 7,
    InvalidLanguageId = 8,
    InvalidCountryId = 9,
    AvatarChangeFailed = 10,
    FailedToUnsubscribe = 11,
    InvalidOldPassword = 12,
    EmailNotConfirmed = 13,
    CytavanAccountExists = 14,
    ExternalLoginFailed = 15,
    NoMoreNameChangesAvailable = 16,
    UsernameEmpty = 17,
    FailedToSubscribe = 18,
    /// <summary>
    /// UsernameAlreadyExists equals 3, the same as UsernameTaken. A switch cannot list both as
    /// separate cases, and ToString on 3 may return either name.
    /// </summary>
    UsernameAlreadyExists = UsernameTaken,
    EmailAlreadyExists = EmailTaken,
    UserAlreadyExists = CytavanAccountExists,
    WrongPassword = InvalidOldPassword,
    ExternalLoginFailure = ExternalLoginFailed,
    InvalidCountry = InvalidCountryId,
    HwidAlreadyUsed = 19,
    HPAlreadyUsed = 20,
    NoInvite = 21,
    InviteUsedUp = 22,
    AgeCheckFailed = 23
}
