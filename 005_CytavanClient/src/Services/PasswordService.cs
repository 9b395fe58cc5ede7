/*
 * Checks a password against PasswordOptions and returns every rule it breaks; an empty list means
 * the password passed.
 */
using Cytavan.Client.Data.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Cytavan.Client.Services;

internal static class PasswordService
{
    public static List<PasswordValidationResult> ValidatePassword(PasswordOptions options, string password)
    {
        var result = new List<PasswordValidationResult>();

        // A blank password yields only PasswordMissing, and no other rule is checked.
        if (string.IsNullOrWhiteSpace(password))
        {
            result.Add(PasswordValidationResult.PasswordMissing);

            return result;
        }

        if (password.Length < options.MinimumLength)
        {
            result.Add(PasswordValidationResult.PasswordTooShort);
        }

        if (password.Length > options.MaximumLength)
        {
            result.Add(PasswordValidationResult.PasswordTooLong);
        }

        if (options.RequireNonAlphanumeric)
        {
            // Letters and digits here are ASCII only, so a character such as 'é' or a space counts
            // as non-alphanumeric.
            if (password.All(IsLetterOrDigit))
            {
                result.Add(PasswordValidationResult.PasswordRequiresNonAlphanumeric);
            }
        }

        if (options.RequireDigit)
        {
            if (!password.Any(IsDigit))
            {
                result.Add(PasswordValidationResult.PasswordRequiresDigit);
            }
        }

        if (options.RequireLowercase)
        {
            if (!password.Any(IsLower))
            {
                result.Add(PasswordValidationResult.PasswordRequiresLower);
            }
        }

        if (options.RequireUppercase)
        {
            if (!password.Any(IsUpper))
            {
                result.Add(PasswordValidationResult.PasswordRequiresUpper);
            }
        }

        if (options.MinimumUniqueCharacters >= 1)
        {
            // The count is case-sensitive: "aaBB" has 2 distinct characters, 'a' and 'B'.
            if (password.Distinct().Count() < options.MinimumUniqueCharacters)
            {
                result.Add(PasswordValidationResult.PasswordRequiresMoreUniqueChars);
            }
        }

        return result;
    }

    /// <summary>
    /// The int difference is cast to uint, so characters below the range wrap to huge values and
    /// one comparison checks both bounds; '/' gives -1, which becomes 4294967295 and fails.
    /// </summary>
    private static bool IsDigit(char c) => (uint)(c - '0') <= '9' - '0';

    private static bool IsLower(char c) => (uint)(c - 'a') <= 'z' - 'a';

    private static bool IsUpper(char c) => (uint)(c - 'A') <= 'Z' - 'A';

    private static bool IsLetterOrDigit(char c) => IsUpper(c) || IsLower(c) || IsDigit(c);
}
