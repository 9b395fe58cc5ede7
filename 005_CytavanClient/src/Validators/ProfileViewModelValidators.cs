using FluentValidation;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Models.Constants;

namespace Cytavan.Client.Validators;

public class UserPersonalInfoViewModelValidator : AbstractValidator<UserPersonalInfoViewModel>
{
    public UserPersonalInfoViewModelValidator()
    {
        RuleFor(x => x.Email).NotEmpty().MaximumLength(AccountConstants.MaxEmailAddressLength)
            .Must(e => AccountConstants.EmailRegex.IsMatch(e ?? string.Empty));
        RuleFor(x => x.Birthdate).LessThan(DateTime.Today).When(x => x.Birthdate != null);
    }
}

public class BillingInfoViewModelValidator : AbstractValidator<BillingInfoViewModel>
{
    public BillingInfoViewModelValidator()
    {
        RuleFor(x => x.Country).NotNull();
        RuleFor(x => x.FirstName).NotEmpty().MaximumLength(AccountConstants.BillingInfoMaxLength);
        RuleFor(x => x.LastName).NotEmpty().MaximumLength(AccountConstants.BillingInfoMaxLength);
        RuleFor(x => x.Street).NotEmpty().MaximumLength(AccountConstants.BillingInfoMaxLength);
        RuleFor(x => x.City).NotEmpty().MaximumLength(AccountConstants.BillingInfoMaxLength);
        RuleFor(x => x.Zipcode).NotEmpty().MaximumLength(AccountConstants.ZipcodeMaxLength);
    }
}

public class ChangePasswordViewModelValidator : AbstractValidator<ChangePasswordViewModel>
{
    public ChangePasswordViewModelValidator()
    {
        RuleFor(x => x.OldPassword).NotEmpty();
        RuleFor(x => x.NewPassword).Must(p => Cytavan.Client.Services.PasswordService.ValidatePassword(new Cytavan.Client.Data.Validation.PasswordOptions(), p).Count == 0)
            .NotEqual(x => x.OldPassword);
        RuleFor(x => x.ConfirmPassword).Equal(x => x.NewPassword);
    }
}
