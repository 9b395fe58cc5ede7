/*
 * Edits the signed-in user's personal and billing details in one settings tab, using the cascading
 * CurrentUser as the baseline. Genders and countries are reloaded in the stored culture on each
 * parameter set, and once CurrentUser is present DiscardChanges copies it into the two view models
 * of _mainForm. IsUserModified and IsBillingModified compare the form with CurrentUser.
 * SaveChangesAsync validates and sends the personal part, then the billing part, and hands each
 * returned user to the authentication provider. Failures fill the parent-owned Errors list and
 * notify the parent through OnModifiedStateChanged, while the OnUserUpdated subscription replaces
 * CurrentUser.
 */
using Blazored.LocalStorage;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Constants;
using Cytavan.Models.Country;
using Cytavan.Models.Gender;
using Cytavan.Models.Language;
using Cytavan.Models.User;
using System.Globalization;
using Cytavan.Client.Services.Authentication;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Extensions;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Components.Settings.Profile;

public partial class PersonalInfoTab : SettingsEditTabComponent, IDisposable
{
    #region Injections

    /// <summary>
    /// Used for full saves, for per-property checks in ValidateModelRouter and for the email-only
    /// check in DeactivateEmailChanging.
    /// </summary>
    [Inject] public IValidator<UserPersonalInfoViewModel> PersonalInfoValidator { get; init; } = default!;
    [Inject] public IValidator<BillingInfoViewModel> BillingInfoValidator { get; init; } = default!;
    [Inject] private IStringLocalizer<PersonalInfoTab> _localizer { get; init; } = default!;
    [Inject] public NavigationManager Navigation { get; init; } = default!;
    [Inject] public IStorageAccessorClient Storage { get; init; } = default!;
    [Inject] private ILocalStorageService _localStorage { get; init; } = default!;
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = default!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = default!;

    #endregion

    #region Cascading, In and Out-params

    /// <summary>
    /// The baseline for the modified checks and the source DiscardChanges copies from;
    /// AuthProviderOnUserUpdated replaces it when the provider reports an updated user.
    /// </summary>
    [CascadingParameter(Name = "CurrentUser")] public UserDto? CurrentUser { get; set; }
    [Parameter] public long LanguageId { get; set; }

    /// <summary>
    /// Owned by the parent; cleared at the start of each save and on a country change, then filled
    /// by the ApplyErrors methods.
    /// </summary>
    [Parameter] public List<string> Errors { get; set; } = [];

    /// <summary>
    /// Raised after errors are applied and after a country change, so the parent can re-read Errors
    /// and the modified state.
    /// </summary>
    [Parameter] public EventCallback OnModifiedStateChanged { get; set; }

    #endregion

    #region Components

    private CytavanInput<string> _emailInput = new();
    private ChangePasswordOverlay _changePasswordOverlay = new();
    private ChangeUsernameOverlay _changeUsernameOverlay = new();
    private ConfirmEmailOverlay _confirmEmailOverlay = new();
    private InfoOverlay _dataSavedOverlay = new();

    #endregion

    #region State

    private bool _isWholeFormValid = false;

    /// <summary>
    /// Holds the Personal and Billing view models the inputs bind to; DiscardChanges replaces both
    /// with fresh copies of CurrentUser.
    /// </summary>
    private readonly ProfileSettingsWrapper _mainForm = new();

    /// <summary>
    /// Together with _isEmailFocused this focuses the email input once per activation:
    /// ActivateEmailChanging sets this flag, the next render focuses and sets _isEmailFocused, and
    /// DeactivateEmailChanging clears both.
    /// </summary>
    private bool _isEmailChanged;
    private bool _isEmailFocused;

    private IEnumerable<GenderDto>? _genders;
    private IEnumerable<LanguageDto>? _languages;
    private IEnumerable<CountryDto>? _countries { get; set; }
    private IEnumerable<CountryStateDto>? _countryStates;

    private IAccountBasicInfoClientService _infoClientService { get; set; } = default!;
    private IAccountClientService _accountService { get; set; } = default!;

    private AdornmentDisplayHelper _emailAdornmentDisplayHelper { get; set; } = default!;

    /// <summary>
    /// True when either part differs from CurrentUser; both checks return false until the context
    /// has been initialized.
    /// </summary>
    public override bool IsContextModified => IsUserModified() || IsBillingModified();

    #endregion

    #region Implementation

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Save navigation url to force personal info reload
        NavigationUrlAfterSaving = Navigation.Uri;
        
        // ActivateEmailChanging and DeactivateEmailChanging each toggle this helper's visibility
        // once, so it stays in step with _isEmailChanged.
        _emailAdornmentDisplayHelper
            = new AdornmentDisplayHelper(_localizer["change_email_text"],
                "pencil-icon", true);

        _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();

        // Languages are loaded once per component; genders and countries are reloaded on every
        // parameter set.
        _languages = await _infoClientService.GetLanguagesAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Both lists must be loaded before DiscardChanges runs, because it looks up the gender and
        // the country by id in them and would get null otherwise.
        await LoadPersonalInfoAsync();
        await LoadBillingInfoAsync();

        // The IsContextInitialized gate fills the form from CurrentUser only the first time, so
        // later parameter sets don't overwrite the user's edits.
        if (CurrentUser != null && !IsContextInitialized)
        {
            IsContextInitialized = true;
            DiscardChanges();
        }
    }

    private async Task LoadPersonalInfoAsync()
    {
        // A missing culture key yields null, which falls back to the default culture name.
        var savedLanguage = await _localStorage.GetItemAsStringAsync(GlobalConfigs.CultureStorageKey)
                            ?? GlobalConfigs.DefaultCultureName;

        _genders = await _infoClientService.GetGenderAsync(savedLanguage);
    }

    private async Task LoadBillingInfoAsync()
    {
        var savedLanguage = await _localStorage.GetItemAsStringAsync(GlobalConfigs.CultureStorageKey)
                            ?? GlobalConfigs.DefaultCultureName;

        _countries = await _infoClientService.GetCountriesAsync(savedLanguage);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Subscribing only on the first render keeps a single handler attached; Dispose
            // removes it.
            _authProvider.OnUserUpdated += AuthProviderOnUserUpdated;
        }

        // Runs after the render that shows the editable email input, and the focused flag stops
        // later renders from refocusing it.
        if (_isEmailChanged && !_isEmailFocused)
        {
            _isEmailFocused = true;

            await _emailInput.FocusAsync();
        }
    }

    public override async Task<bool> SaveChangesAsync()
    {
        // Billing is saved only if the personal part was unmodified or saved successfully; a
        // failed personal validation returns false, skips billing and keeps the edits.
        var allSucceeded = true;

        if (IsUserModified() && allSucceeded) allSucceeded = await SavePersonalInfoAsync();

        if (IsBillingModified() && allSucceeded) allSucceeded = await SaveBillingInfoAsync();

        // Only a save that succeeded resets the form from the updated CurrentUser; after a failed
        // one the edits stay, next to the messages of the failed save in Errors.
        if (allSucceeded) DiscardChanges();

        return allSucceeded;
    }

    private async Task<bool> SavePersonalInfoAsync()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount,
            MatomoEventConstants.EventActionSaveClick);

        // Cleared first so only this save's messages are shown.
        Errors.Clear();
        // Validator messages go through the same dotted AccountError parsing as server errors in
        // ApplyErrorsOnPersonInfoSave.
        var validationResult = await PersonalInfoValidator.ValidateAsync(_mainForm.Personal);
        if (!validationResult.IsValid)
        {
            ApplyErrorsOnPersonInfoSave(validationResult.Errors.Select(x => x.ErrorMessage));
            return false;
        }

        var accountModel = new AccountDetailsEditModel(_mainForm.Personal.Email,
            _mainForm.Personal.Gender?.Id,
            _mainForm.Personal.Birthdate,
            _mainForm.Personal.ContactLanguageId,
            _mainForm.Personal.Newsletter);
        // Only ApiException with a string collection is turned into form errors; any other
        // exception reaches the caller of SaveChangesAsync.
        try
        {
            var editDetailsResult = await _accountService.EditAccountDetailsAsync(accountModel);
            if (!editDetailsResult.IsComplete)
            {
                ApplyErrorsOnPersonInfoSave(editDetailsResult.Errors.Select(x => x.Message));
                return false;
            }

            // CurrentUser still holds the pre-save user here, so a changed email is detected
            // before UpdateCurrentUser replaces it.
            if (_mainForm.Personal.Email != CurrentUser?.Email) await _confirmEmailOverlay.OpenAsync();

            // A changed newsletter flag is tracked as subscribe when the returned value is true,
            // and as unsubscribe otherwise, including a null Value.
            if (editDetailsResult.Value?.Newsletter != CurrentUser?.Newsletter)
            {
                if (editDetailsResult.Value is { Newsletter: true })
                    await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount,
                        MatomoEventConstants.EventActionSubscribeNewsletter);
                else
                    await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount,
                        MatomoEventConstants.EventActionUnsubscribeNewsletter);
            }

            // Called last so the comparisons above still see the old user.
            await _authProvider.UpdateCurrentUser(editDetailsResult.Value);
            return true;
        }
        catch (ApiException<ICollection<string>> e)
        {
            ApplyErrorsOnPersonInfoSave(e.Result);
            return false;
        }
    }

    private async Task<bool> SaveBillingInfoAsync()
    {
        Errors.Clear();
        var validationResult = await BillingInfoValidator.ValidateAsync(_mainForm.Billing);
        if (!validationResult.IsValid)
        {
            await ApplyErrorsOnBillingInfoSave(validationResult.Errors.Select(x => x.ErrorMessage));
            return false;
        }

        var accountModel = new AccountBillingInfoEditModel(_mainForm.Billing.FirstName,
            _mainForm.Billing.LastName,
            _mainForm.Billing.Country.Id,
            _mainForm.Billing.CountryState?.Id,
            _mainForm.Billing.Street,
            _mainForm.Billing.City,
            _mainForm.Billing.Zipcode);

        // Unlike the personal save, no ApiException is caught here, so exceptions propagate to
        // SaveChangesAsync's caller.
        var editBillingResult = await _accountService.EditBillingInfoAsync(accountModel);
        if (!editBillingResult.IsComplete)
        {
            // Billing messages are added as plain text, without the AccountError parsing and
            // mapping used for personal errors.
            await ApplyErrorsOnBillingInfoSave(editBillingResult.Errors.Select(x => x.Message));
            return false;
        }

        await _authProvider.UpdateCurrentUser(editBillingResult.Value);

        return true;
    }

    public override void DiscardChanges()
    {
        // With no CurrentUser the form keeps its values, but email editing is still deactivated
        // and the tab rerenders.
        if (CurrentUser is not null)
        {
            _mainForm.Personal = new UserPersonalInfoViewModel
            {
                Email = CurrentUser.Email,
                Gender = _genders?.ToList().FirstOrDefault(x => x.Id == CurrentUser.GenderId),
                Birthdate = CurrentUser.Birthdate,
                Username = CurrentUser.Username,
                Password = "12345678",
                ContactLanguageId = CurrentUser.ContactLanguageId,
                Newsletter = CurrentUser.Newsletter
            };

            // The state list follows the user's saved country, so the state dropdown offers that
            // country's states.
            _countryStates = _countries?.FirstOrDefault(c => c.Id == CurrentUser.CountryId)?.States;

            _mainForm.Billing = new BillingInfoViewModel
            {
                Country = _countries?.FirstOrDefault(c => c.Id == CurrentUser.CountryId)!,
                CountryState = _countryStates?.FirstOrDefault(s => s.Id == CurrentUser.CountryStateId),
                FirstName = CurrentUser.Firstname,
                LastName = CurrentUser.Lastname,
                Zipcode = CurrentUser.Zipcode,
                City = CurrentUser.City,
                Street = CurrentUser.Street
            };
        }

        // Runs after the form is rebuilt, so the email check sees the restored address and can
        // close email editing.
        DeactivateEmailChanging();

        StateHasChanged();
    }

    private void AuthProviderOnUserUpdated(object source, UserDto user)
    {
        // Keeps the tab's baseline in line with the provider, so the modified checks compare
        // against the updated user.
        CurrentUser = user;
        StateHasChanged();
    }

    private async Task PasswordChangedAsync()
    {
        await _changePasswordOverlay.CloseAsync();
        await _dataSavedOverlay.OpenAsync();
    }

    /// <summary>
    /// The forced reload loads the page again from the URL captured in OnInitializedAsync.
    /// </summary>
    private void DataSaved()
    {
        // Reload actual page to get fully updated info
        Navigation.NavigateTo(NavigationUrlAfterSaving, true);
    }

    private void ActivateEmailChanging()
    {
        // The guard makes repeated calls harmless; without it a second call would toggle the
        // adornment back.
        if (!_isEmailChanged)
        {
            _isEmailChanged = true;
            _emailAdornmentDisplayHelper.ChangeAdornmentVisibility();
        }
    }

    private void DeactivateEmailChanging()
    {
        // Validates the whole personal model but looks only for Email errors; while the email is
        // invalid, editing stays active so it can be corrected.
        var emailValidationResult =
            PersonalInfoValidator.Validate(_mainForm.Personal)
                .Errors.Any(x => x.PropertyName == nameof(UserPersonalInfoViewModel.Email));

        if (_isEmailChanged && !emailValidationResult)
        {
            _isEmailChanged = false;
            _isEmailFocused = false;
            _emailAdornmentDisplayHelper.ChangeAdornmentVisibility();
        }
    }

    private async Task OpenChangePasswordOverlay()
    {
        await _changePasswordOverlay.OpenAsync();
        DeactivateEmailChanging();
    }

    private async Task UsernameChangedAsync(UserDto userDto)
    {
        await _changeUsernameOverlay.CloseAsync();
        await _authProvider.UpdateCurrentUser(null);
        await _dataSavedOverlay.OpenAsync();
    }

    /// <summary>
    /// A pending email error from CheckEmail makes this false even when other fields differ; typing
    /// an address that fails the regex sets _emailError, and the personal part is then not counted
    /// as modified or saved.
    /// </summary>
    private bool IsUserModified() =>
        IsContextInitialized && _emailError == null &&
        (_mainForm.Personal.Email != CurrentUser?.Email ||
         _mainForm.Personal.Gender?.Id != CurrentUser?.GenderId ||
         _mainForm.Personal.Birthdate != CurrentUser?.Birthdate ||
         _mainForm.Personal.ContactLanguageId != CurrentUser?.ContactLanguageId ||
         _mainForm.Personal.Newsletter != CurrentUser?.Newsletter);

    /// <summary>
    /// Country and state are compared by id, so selecting another instance of the same country
    /// doesn't count as a change.
    /// </summary>
    private bool IsBillingModified() =>
        IsContextInitialized &&
        (_mainForm.Billing.FirstName != CurrentUser?.Firstname ||
         _mainForm.Billing.LastName != CurrentUser?.Lastname ||
         _mainForm.Billing.Zipcode != CurrentUser?.Zipcode ||
         _mainForm.Billing.City != CurrentUser?.City ||
         _mainForm.Billing.Street != CurrentUser?.Street ||
         _mainForm.Billing.Country?.Id != CurrentUser?.CountryId ||
         _mainForm.Billing.CountryState?.Id != CurrentUser?.CountryStateId);

    private void ApplyErrorsOnPersonInfoSave(IEnumerable<string> errors)
    {
        foreach (var error in errors)
        {
            // Each message is read as a dotted name whose second part is an AccountError member;
            // "AccountError.EmailAlreadyExists" splits to "EmailAlreadyExists" and parses to that
            // value.
            AccountError accountError = Enum.Parse<AccountError>(error.Split('.')[1]);

            // An email error restores the stored address, so the rejected one doesn't stay in the
            // form.
            if (accountError is AccountError.InvalidEmail or AccountError.EmailAlreadyExists)
                _mainForm.Personal.Email = CurrentUser?.Email;

            Errors.Add(ErrorHelper.MapError(_localizer, accountError));
        }

        // Not awaited, unlike the billing variant, so the parent's handler may still be running
        // when the rerender is requested.
        _ = OnModifiedStateChanged.InvokeAsync();

        StateHasChanged();
    }

    private async Task ApplyErrorsOnBillingInfoSave(IEnumerable<string> errors)
    {
        Errors.AddRange(errors);

        await OnModifiedStateChanged.InvokeAsync();

        StateHasChanged();
    }

    private async Task PrivacyClick()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionClickPrivacyLink);

        // Looks for a PDF named after the current UI culture, such as de-DE.pdf, falls back to
        // en.pdf, and opens nothing when neither exists.
        var filePath
            = Path.Combine(Directory.GetCurrentDirectory(),
                $"wwwroot\\privacy\\{CultureInfo.CurrentUICulture.Name}.pdf");

        if (!File.Exists(filePath))
            filePath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\en.pdf");

        if (File.Exists(filePath))
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync($"file://{filePath}");
    }

    private string? _emailError { get; set; }
    private bool _isValidEmail;

    /// <summary>
    /// Returns null for a valid address and the localized message otherwise; the result is also
    /// kept in _emailError, which IsUserModified reads.
    /// </summary>
    private string? CheckEmail(string email)
    {
        _emailError = null;
        _isValidEmail = IsValidEmail(email);

        if (!_isValidEmail)
            _emailError = _localizer["AccountError.InvalidEmail"];

        return _emailError;
    }

    /// <summary>
    /// Null, empty and whitespace input fail before the regex runs.
    /// </summary>
    private static bool IsValidEmail(string? s) =>
        !string.IsNullOrWhiteSpace(s) && AccountConstants.EmailRegex.IsMatch(s);

    /// <summary>
    /// The old state belongs to the previous country, so it is cleared and the state list switches
    /// to the new country's states.
    /// </summary>
    private void OnCountryChanged(CountryDto country)
    {
        _mainForm.Billing.Country = country;
        _mainForm.Billing.CountryState = null;
        _countryStates = country.States;

        Errors.Clear();
        
        _ = OnModifiedStateChanged.InvokeAsync();
    }

    /// <summary>
    /// Runs only the rules of the named property through IncludeProperties; a propertyName of
    /// "Email" checks just the email rules, and unknown model types or valid values yield an empty
    /// list.
    /// </summary>
    private async Task<IEnumerable<string>> ValidateModelRouter(object model, string propertyName)
    {
        if (model is UserPersonalInfoViewModel personalModel)
        {
            var contextUser =
                ValidationContext<UserPersonalInfoViewModel>.CreateWithOptions(personalModel,
                        x => x.IncludeProperties(propertyName))
                    ;
            var personalValidation = await PersonalInfoValidator.ValidateAsync(contextUser);

            return !personalValidation.IsValid
                ? personalValidation.Errors.Select(e => e.ErrorMessage)
                : [];
        }

        if (model is BillingInfoViewModel billingModel)
        {
            var contextBilling =
                ValidationContext<BillingInfoViewModel>.CreateWithOptions(billingModel,
                        x => x.IncludeProperties(propertyName))
                    ;

            var billingValidation = await BillingInfoValidator.ValidateAsync(contextBilling);

            return !billingValidation.IsValid
                ? billingValidation.Errors.Select(e => e.ErrorMessage)
                : [];
        }

        return [];
    }

    protected override void Dispose(bool disposing)
    {
        // Removes the handler added on the first render, so the provider no longer calls into a
        // disposed component.
        _authProvider.OnUserUpdated -= AuthProviderOnUserUpdated;

        base.Dispose(disposing);
    }

    #endregion
}
