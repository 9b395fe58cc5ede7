/*
 * Runs the purchase summary page for one skin. On each parameter set it does the following in
 * order: checks that the user owns a locked skin with this id, loads countries and currencies from
 * local data, asks the server to prepare the payment and fills the billing form from the reply.
 * The user then saves billing info, which locks the payment method choice and fixes the currency.
 * After that, Buy Now sets up the payment and sends the browser to the page that matches the kind
 * of reply. The _isProcessing flag is shared by all of these steps and disables both buttons while
 * a server call is running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Country;
using Cytavan.Models.Payment;
using Cytavan.Models.Skins;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Authorize]
[Route("/pricing/skins/summary/{skinId:long}")]
public partial class SkinsPricingSummary : ComponentBase
{
    /// <summary>
    /// Holds the payment method and skin id that Buy Now sends. It is readonly, so
    /// OnParametersSetAsync changes its fields in place rather than replacing it.
    /// </summary>
    private readonly SkinPaymentSetupDto _paymentSetupDto = new();
    /// <summary>
    /// Rebuilt on every parameter set. The flag in each pair is true only for the second entry.
    /// </summary>
    private List<(BreadcrumbItem, bool)> _breadcrumbs = new();
    /// <summary>
    /// Billing fields bound to the form and sent by OnSaveBillingInfoClick. They are replaced after
    /// the first load and after each save.
    /// </summary>
    private UpdateSkinPaymentDto _updatePayment = new();
    private CurrencySyncDto _currency = new();
    /// <summary>
    /// Read once at construction. It is mapped to a language id that picks the translated country
    /// names.
    /// </summary>
    private readonly string _langCode = CultureInfo.CurrentUICulture.Name;

    private CountryDto _selectedCountry;
    private CountryStateDto _selectedCountryState;
    private IEnumerable<CountryDto> _countries;
    private IEnumerable<CountryStateDto> _countryStates;
    private MudForm _billingInfoForm;
    /// <summary>
    /// Set to true only after a successful save. It enables Buy Now and blocks payment method
    /// changes until ShowBillingInfo clears it.
    /// </summary>
    private bool _billingInfoSaved;
    private bool _isProcessing;
    private bool _isModelValid;
    private SkinPaymentPrepareResponseDto _paymentDetails;
    private string _paymentErrorMessage;
    private UserSkinDto _skin;
    private bool _waiveWithdrawal;

    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }
    [Inject] private IPaymentService _paymentService { get; init; }
    [Inject] private SyncDataService _dataService { get; init; }
    [Inject] private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; }

    [Parameter] public long SkinId { get; set; }

    /// <summary>
    /// Buy Now is enabled only when billing is saved, no call is running and the withdrawal waiver
    /// is ticked. For example, saved=true, processing=false, waiver=false leaves it disabled.
    /// </summary>
    private bool _disableBuyNowBtn => !_billingInfoSaved || _isProcessing || !_waiveWithdrawal;

    /// <summary>
    /// Saving billing needs a valid form and a chosen payment method.
    /// </summary>
    private bool _disableBillingInfoButton =>
        !_isModelValid || string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod) || _isProcessing;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        _breadcrumbs = new List<(BreadcrumbItem, bool)>
        {
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], ClientConstants.GetApplicationSettingsUrl("skin-tab", null)), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, true), true),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, true), false)
        };

        var langId = ClientHelpers.MapLanguageCode(_langCode);

        // Only a skin that the user has and that is still locked can be bought. Otherwise the page
        // redirects to the skin tab with the default error and stops loading.
        var skins = await _accountBasicInfoClientService.GetSkinsAsync();
        _skin = skins.FirstOrDefault(s => s.Id == SkinId);
        if (_skin == null || _skin.IsUnlocked)
        {
            _navigationManager.NavigateTo(ClientConstants.GetApplicationSettingsUrl("skin-tab", ErrorConstants.DefaultError));
            return;
        }

        // Both countries and currencies are needed later, so a missing list throws instead of
        // giving a page with empty choices.
        LocalDb localDb = await _dataService.LoadAsync(true);
        if (localDb.Data?.Countries == null || localDb.Data?.Currencies == null)
        {
            throw new ArgumentException("Cannot load country list from local file.");
        }

        // Each country takes the translation for the current language if one exists and falls back
        // to its default name. Its states are copied as id/name pairs.
        _countries = localDb.Data.Countries.Select(c => new CountryDto
        {
            Id = c.Id,
            Name = c.Translations?
                .Where(ct => ct.LanguageId == langId)
                .Select(ct => ct.Translation)
                .FirstOrDefault() ?? c.Name,
            States = c.States?.Select(cs => new CountryStateDto { Id = cs.Id, Name = cs.Name }).ToList()
        }).ToList();

        // A server error code redirects with that code. The null-safe check lets a null reply pass
        // on to the throw below.
        _paymentDetails = await _paymentService.PrepareSkinPaymentAsync(SkinId);
        if (!string.IsNullOrEmpty(_paymentDetails?.ErrorCode))
        {
            _navigationManager.NavigateTo(ClientConstants.GetApplicationSettingsUrl("skin-tab", _paymentDetails.ErrorCode));
            return;
        }

        if (_paymentDetails == null || _paymentDetails.CurrencyId == 0 || _paymentDetails.UserBillingInfo == null)
        {
            throw new ArgumentException("Couldn't connect to the server.");
        }

        _paymentSetupDto.Newsletter = false;
        _paymentSetupDto.SkinId = SkinId;

        // First throws if the reply's currency id is not in the local currency list.
        _currency = localDb.Data.Currencies
            .Where(c => c.Id == _paymentDetails.CurrencyId)
            .Select(c => c)
            .First();

        // Prefills the form from the billing info the server already has for the user.
        _updatePayment = new UpdateSkinPaymentDto
        {
            Firstname = _paymentDetails.UserBillingInfo.Firstname,
            Lastname = _paymentDetails.UserBillingInfo.Lastname,
            Zipcode = _paymentDetails.UserBillingInfo.Zipcode,
            CountryId = _paymentDetails.UserBillingInfo.CountryId,
            CountryStateId = _paymentDetails.UserBillingInfo?.CountryStateId,
            SkinId = SkinId
        };

        // A state and the state list are set only when the country has states. Otherwise
        // _countryStates keeps its earlier value, which is null on first load.
        _selectedCountry = _countries.Where(c => c.Id == _updatePayment.CountryId).FirstOrDefault();
        if (_selectedCountry != null && _selectedCountry.States?.Count > 0)
        {
            _selectedCountryState = _selectedCountry.States
                .Where(c => c.Id == _updatePayment.CountryStateId)
                .FirstOrDefault();
            _countryStates = _selectedCountry.States;
        }
    }

    /// <summary>
    /// Re-validates the billing form after every render except the first.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            _billingInfoForm.Validate();
        }

        return base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Changing to a country without states clears both the selected state and its id. Changing to
    /// a country with states keeps the old state id until the user picks one.
    /// </summary>
    private void OnCountrySelected(CountryDto country)
    {
        _selectedCountry = country;
        _updatePayment.CountryId = country.Id;
        _countryStates = country.States;
        if (country.States == null || country.States.Count == 0)
        {
            _selectedCountryState = null;
            _updatePayment.CountryStateId = null;
        }
    }

    private void OnCountryStateSelected(CountryStateDto state)
    {
        _selectedCountryState = state;
        _updatePayment.CountryStateId = state.Id;
    }

    /// <summary>
    /// Ignored while a call is running or after billing is saved, so the method that is paid is the
    /// one chosen before saving.
    /// </summary>
    private void OnPaymentMethodSelected(string paymentMethod)
    {
        if (!_isProcessing && !_billingInfoSaved)
        {
            _paymentSetupDto.PaymentMethod = paymentMethod;
        }
    }

    /// <summary>
    /// Validation callback for the form: a localized message for blank input, null for valid.
    /// </summary>
    private string CheckForEmpty(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return _localizer["field_is_required_error_text"];
        }

        return null;
    }

    /// <summary>
    /// Checks the setup data, asks the server to set up the payment, then acts on the reply. Null
    /// or an error code returns to the skin tab. Otherwise it takes the first non-null of bank
    /// transfer, Multibanco, payment intent and PayPal, in that order.
    /// </summary>
    private async void OnBuyNowBtnClick()
    {
        _isProcessing = true;

        // A zero skin id or an empty method shows a localized error and frees the buttons again.
        if (_paymentSetupDto.SkinId == 0 || string.IsNullOrEmpty(_paymentSetupDto.PaymentMethod))
        {
            _paymentErrorMessage = _localizer["PaymentMethod.none"];
            _isProcessing = false;
            return;
        }

        var setupResponse = await _paymentService.SetupSkinPaymentAsync(_paymentSetupDto);
        if (setupResponse == null)
        {
            _paymentErrorMessage = null;
            _isProcessing = false;
            _navigationManager.NavigateTo(ClientConstants.GetApplicationSettingsUrl("skin-tab", ErrorConstants.DefaultError));
            return;
        }

        if (!string.IsNullOrWhiteSpace(setupResponse.ErrorCode))
        {
            _paymentErrorMessage = null;
            _isProcessing = false;
            _navigationManager.NavigateTo(ClientConstants.GetApplicationSettingsUrl("skin-tab", setupResponse.ErrorCode));
            return;
        }

        if (setupResponse.BankTransferDetails != null)
        {
            _isProcessing = false;
            // Bank transfer details travel to the next page as JSON escaped into a single route
            // segment.
            var bankTransferJson = JsonSerializer.Serialize(setupResponse.BankTransferDetails);
            _navigationManager.NavigateTo("/pricing/skins/prepayment/" + Uri.EscapeDataString(bankTransferJson));
            return;
        }

        if (setupResponse.MultibancoDetails != null)
        {
            _isProcessing = false;
            var multibancoJson = JsonSerializer.Serialize(setupResponse.MultibancoDetails);
            // Multibanco details are encoded with HttpUtility.UrlEncode, which writes spaces as
            // '+', unlike the escaping above.
            _navigationManager.NavigateTo("/pricing/skins/multibanco/" + HttpUtility.UrlEncode(multibancoJson));
            return;
        }

        if (setupResponse.PaymentIntent != null)
        {
            _isProcessing = false;
            // The payment intent value is appended to the route without escaping.
            _navigationManager.NavigateTo("/pricing/skins/stripe/" + setupResponse.PaymentIntent);
            return;
        }

        if (setupResponse.PaypalUri != null)
        {
            _isProcessing = false;
            _navigationManager.NavigateTo(setupResponse.PaypalUri);
            return;
        }

        // Reached when the reply carries none of the four payment kinds. No navigation happens and
        // the form is only validated again.
        _billingInfoForm?.Validate();
    }

    /// <summary>
    /// Returns to editing billing, which disables Buy Now and unlocks the payment method choice.
    /// </summary>
    private void ShowBillingInfo()
    {
        _billingInfoSaved = false;
    }

    /// <summary>
    /// Sends the edited billing info. A server error code is shown as a localized message and the
    /// form stays editable. A null reply or zero currency throws.
    /// </summary>
    private async Task OnSaveBillingInfoClick()
    {
        _isProcessing = true;
        _paymentErrorMessage = null;

        var updateResponse = await _paymentService.UpdateSkinPaymentInformationAsync(_updatePayment);
        if (!string.IsNullOrEmpty(updateResponse?.ErrorCode))
        {
            _paymentErrorMessage = _localizer[updateResponse.ErrorCode];
            _isProcessing = false;
            return;
        }

        if (updateResponse == null || updateResponse.CurrencyId == 0)
        {
            throw new ArgumentException("Couldn't connect to the server.");
        }

        _paymentDetails = updateResponse;

        // The currency is looked up again from the saved reply's currency id, and First throws if
        // it is missing locally.
        LocalDb localDb = await _dataService.LoadAsync(true);
        if (localDb.Data?.Currencies == null)
        {
            throw new ArgumentException("Cannot load country list from local file.");
        }

        _currency = localDb.Data.Currencies
            .Where(c => c.Id == _paymentDetails.CurrencyId)
            .Select(c => c)
            .First();

        // The form is rebuilt from what the server stored. When billing info is absent, the
        // country id falls back to 0 and matches no country.
        _updatePayment = new UpdateSkinPaymentDto
        {
            Firstname = _paymentDetails.UserBillingInfo?.Firstname,
            Lastname = _paymentDetails.UserBillingInfo?.Lastname,
            Zipcode = _paymentDetails.UserBillingInfo?.Zipcode,
            CountryId = _paymentDetails.UserBillingInfo != null ? _paymentDetails.UserBillingInfo.CountryId : 0,
            CountryStateId = _paymentDetails.UserBillingInfo?.CountryStateId,
            SkinId = SkinId
        };

        // Null-safe on _countries, and it selects the country and state the same way as the first
        // load.
        _selectedCountry = _countries?.Where(c => c.Id == _updatePayment.CountryId).FirstOrDefault();
        if (_selectedCountry != null && _selectedCountry.States?.Count > 0)
        {
            _selectedCountryState = _selectedCountry.States
                .Where(c => c.Id == _updatePayment.CountryStateId)
                .FirstOrDefault();
            _countryStates = _selectedCountry.States;
        }

        // Marked saved only after every step above succeeds, and that enables Buy Now.
        _billingInfoSaved = true;
        _isProcessing = false;
    }
}
