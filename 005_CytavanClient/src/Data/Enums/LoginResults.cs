/*
 * Login outcomes; Success is zero, so an unset value reads as success.
 */
namespace Cytavan.Client.Data.Enums;

public enum LoginResults
{
    Success,
    TooManyRequests,
    InvalidPassword,
    EmailNotConfirmed,
    ExternalLoginFailure,
}
