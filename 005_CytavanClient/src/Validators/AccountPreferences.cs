/*
 * Declares FluentValidation rules that require a contact language on both the account preferences
 * edit model and the preferences view model.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;

namespace Cytavan.Client.Validators;

public class AccountPreferencesEditModelValidator : AbstractValidator<AccountPreferencesEditModel>
{
    public AccountPreferencesEditModelValidator()
    {
        RuleFor(x => x.ContactLanguageId)
            .NotEmpty();
    }
}
    
/// <summary>
/// Applies the same rule as above, but its failure message comes from the localized key.
/// </summary>
public class PreferencesViewModelValidator : AbstractValidator<PreferencesViewModel>
{
    public PreferencesViewModelValidator(IStringLocalizer<PreferencesViewModelValidator> localizer)
    {
        RuleFor(x => x.ContactLanguageId)
            .NotEmpty().WithMessage(localizer["contact_language_validator_msg"]);
    }
}
