using FluentValidation;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Validation;
using Cytavan.Client.Services;
using Cytavan.Models.Constants;

namespace Cytavan.Client.Validators;

public class AccountDetailsEditModelValidator : AbstractValidator<AccountDetailsEditModel>
{
    public AccountDetailsEditModelValidator()
    {
        RuleFor(x => x.Email).NotEmpty().Must(e => AccountConstants.EmailRegex.IsMatch(e ?? string.Empty));
    }
}

public class AccountUsernameEditModelValidator : AbstractValidator<AccountUsernameEditModel>
{
    public AccountUsernameEditModelValidator()
    {
        RuleFor(x => x.Username).NotEmpty()
            .Length(AccountConstants.MinUsernameLength, AccountConstants.MaxUsernameLength)
            .NotEqual(x => x.OldUsername);
    }
}

public class AccountPasswordEditModelValidator : AbstractValidator<AccountPasswordEditModel>
{
    public AccountPasswordEditModelValidator()
    {
        RuleFor(x => x.OldPassword).NotEmpty();
        RuleFor(x => x.NewPassword).Must(p => PasswordService.ValidatePassword(new PasswordOptions(), p).Count == 0)
            .NotEqual(x => x.OldPassword);
    }
}

public class AccountBillingInfoEditModelValidator : AbstractValidator<AccountBillingInfoEditModel>
{
    public AccountBillingInfoEditModelValidator()
    {
        RuleFor(x => x.Firstname).NotEmpty();
        RuleFor(x => x.Lastname).NotEmpty();
        RuleFor(x => x.Street).NotEmpty();
        RuleFor(x => x.City).NotEmpty();
        RuleFor(x => x.Zipcode).NotEmpty();
        RuleFor(x => x.CountryId).GreaterThan(0);
    }
}

public class AchievementFrameEditModelValidator : AbstractValidator<AchievementFrameEditModel>
{
    public AchievementFrameEditModelValidator()
    {
        RuleFor(x => x.AchievementId).GreaterThanOrEqualTo(0);
    }
}

public class PublicProfileEditModelValidator : AbstractValidator<PublicProfileEditModel>
{
    public PublicProfileEditModelValidator()
    {
        RuleFor(x => x.AvatarFileData).NotNull();
    }
}
