/*
 * Turns a FluentValidation validator into a per-property callback that returns that property's
 * error messages, or an empty sequence when it is valid.
 */
using FluentValidation;

namespace Cytavan.Client.Extensions;

public static class ValidatorExtensions
{
    public static Func<object, string, Task<IEnumerable<string>>> ValidateValue<T>(this IValidator<T> validator)
        => async (model, propertyName) =>
        {
            // The cast throws if model is not a T.
            var result = await validator.ValidateAsync(ValidationContext<T>.CreateWithOptions((T)model, x => x.IncludeProperties(propertyName)));
            return result.IsValid ? [] : result.Errors.Select(e => e.ErrorMessage);
        };
}
