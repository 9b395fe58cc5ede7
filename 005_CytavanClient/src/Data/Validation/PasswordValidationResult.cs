/*
 * Password validation failure codes numbered 1 to 8; no member is zero, so a default value names
 * no failure.
 */
namespace Cytavan.Client.Data.Validation;

internal enum PasswordValidationResult
{
    PasswordTooShort = 1,
    PasswordTooLong = 2,
    PasswordRequiresNonAlphanumeric = 3,
    PasswordRequiresDigit = 4,
    PasswordRequiresLower = 5,
    PasswordRequiresUpper = 6,
    PasswordRequiresMoreUniqueChars = 7,
    PasswordMissing = 8,
}
