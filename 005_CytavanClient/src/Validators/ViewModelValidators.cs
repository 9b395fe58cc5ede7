using FluentValidation;
using Cytavan.Client.Data.Objects.ViewModel;

namespace Cytavan.Client.Validators;

/// <summary>The billing info rules of <see cref="AccountBillingInfoEditModelValidator"/>, for the billing info tab's model.</summary>
public class BillingInfoViewModelValidator : AbstractValidator<BillingInfoViewModel>
{
    public BillingInfoViewModelValidator()
    {
        RuleFor(x => x.FirstName).NotEmpty();
        RuleFor(x => x.LastName).NotEmpty();
        RuleFor(x => x.Street).NotEmpty();
        RuleFor(x => x.City).NotEmpty();
        RuleFor(x => x.Zipcode).NotEmpty();
        RuleFor(x => x.Country).NotNull();
    }
}

/// <summary>The model's own annotations: a code is required and at most 23 characters.</summary>
public class VoucherRedemptionViewModelValidator : AbstractValidator<VoucherRedemptionViewModel>
{
    private const string InvalidCode = "The provided code is not valid. Please verify and try again.";

    public VoucherRedemptionViewModelValidator()
    {
        RuleFor(x => x.Code).NotEmpty().WithMessage(InvalidCode).MaximumLength(23).WithMessage(InvalidCode);
    }
}
