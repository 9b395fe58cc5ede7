using FluentValidation;
using Cytavan.Client.Data.Objects.ViewModel;

namespace Cytavan.Client.Validators;

/// <summary>The model's own annotations: a code is required and at most 23 characters.</summary>
public class VoucherRedemptionViewModelValidator : AbstractValidator<VoucherRedemptionViewModel>
{
    private const string InvalidCode = "The provided code is not valid. Please verify and try again.";

    public VoucherRedemptionViewModelValidator()
    {
        RuleFor(x => x.Code).NotEmpty().WithMessage(InvalidCode).MaximumLength(23).WithMessage(InvalidCode);
    }
}
