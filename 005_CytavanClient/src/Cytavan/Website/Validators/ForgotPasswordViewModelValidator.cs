/*
 * Validates a forgot-password form so that exactly one of Username and Email is filled in. The
 * When blocks require a field whenever the other is empty. The chained rules below then reject a
 * field whenever the other is filled. All messages come from the localizer except one blank text.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects.ViewModel;

namespace Cytavan.Website.Validators;

public class ForgotPasswordViewModelValidator : AbstractValidator<ForgotPasswordViewModel>
{
    public ForgotPasswordViewModelValidator(IStringLocalizer<ForgotPasswordViewModelValidator> localizer)
    {
        When(u => string.IsNullOrEmpty(u.Email),
            () =>
            {
                RuleFor(u => u.Username).NotEmpty()
                    .WithMessage(localizer["AccountError.UsernameEmailRequired"]);
            });
        
        When(u => string.IsNullOrEmpty(u.Username),
            () =>
            {
                RuleFor(u => u.Email).NotEmpty()
                    .WithMessage(localizer["AccountError.UsernameEmailRequired"]);
            });
        
        // With both fields filled, Username fails its Empty check with a blank message and Email
        // fails with UsernameEmailEmpty. With both empty, the When blocks above report the
        // required message.
        RuleFor(u => u.Username)
            .NotEmpty()
            .When(u => string.IsNullOrEmpty(u.Email))
            .WithMessage(localizer["AccountError.UsernameEmailRequired"])
            .Empty()
            .When(u => !string.IsNullOrEmpty(u.Email))
            .WithMessage(" ");
        
        RuleFor(u => u.Email)
            .NotEmpty()
            .When(u => string.IsNullOrEmpty(u.Username))
            .WithMessage(localizer["AccountError.UsernameEmailRequired"])
            .Empty()
            .When(u => !string.IsNullOrEmpty(u.Username))
            .WithMessage(localizer["AccountError.UsernameEmailEmpty"]);
    }
}
