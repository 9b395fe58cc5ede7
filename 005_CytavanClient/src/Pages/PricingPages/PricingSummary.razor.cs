/*
 * Drives an authorized checkout page for one membership: a billing form on the left, a payment
 * method choice, and a price summary with voucher entry on the right. On load it reads the country
 * and currency lists from locally synced data, asks the payment service for the summary, and fills
 * the form from the stored billing info. Each billing edit bumps a change counter and starts a
 * one-second debounced save through UpdatePaymentSummaryAsync. Stale results are dropped by
 * comparing that counter. After a save, the page decides whether payment setup can run.
 * SetupPaymentAsync then either navigates to a bank transfer, Multibanco or PayPal page, or
 * returns a Stripe payment intent. OnAfterRenderAsync hands that intent to the JS function
 * initStripe, JS reports completeness back through OnStripePaymentElementChanged, and PayNowClick
 * calls submitToStripe.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Country;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Pages.PricingPages;

/// <summary>
/// Two state values gate everything the user can press: BillingInfoState tracks the form, and
/// PaymentSetupState tracks the payment request. The computed properties near the fields and near
/// the end combine them into the disabled flags the render code reads, so new buttons should reuse
/// those flags rather than test the enums directly.
/// </summary>
[Authorize]
[Route("/pricing/summary/{membershipId:long}")]
public class PricingSummary : ComponentBase, IDisposable
{
    #region Services

    /// <summary>
    /// Set by the framework before any lifecycle method runs; the default! initializers only
    /// satisfy nullable analysis.
    /// </summary>
    [Inject] private IStringLocalizer _localizer { get; init; } = default!;
    [Inject] private NavigationManager _navigationManager { get; init; } = default!;
    [Inject] private IPaymentService _paymentService { get; init; } = default!;
    [Inject] private SyncDataService _dataService { get; init; } = default!;
    [Inject] private UserProfileStorageService _profileService { get; init; } = default!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = default!;
    #endregion

    /// <summary>
    /// Bound from the long-constrained route segment; copied into both the summary request and
    /// _paymentSetupDto.MembershipId.
    /// </summary>
    [Parameter] public long MembershipId { get; set; }

    #region Components
    /// <summary>
    /// Null until OnParametersSetAsync builds it, and the country dropdown is not rendered while it
    /// is null.
    /// </summary>
    private IEnumerable<CountryDto>? _countries;
    /// <summary>
    /// Mirrors the voucher panel's expanded state through its ExpandedChanged callback; the panel
    /// body is skipped while false.
    /// </summary>
    private bool _voucherInputVisible;
    /// <summary>
    /// Starts as Loading, which hides the form and makes OnBillingInfoChangedAsync ignore input
    /// while the server values are being applied.
    /// </summary>
    private BillingInfoState _billingInfoState = BillingInfoState.Loading;
    private PaymentSetupState _paymentSetupState = PaymentSetupState.Disabled;
    /// <summary>
    /// Localized text shown under the voucher panel; cleared on every new billing edit and on each
    /// successful save.
    /// </summary>
    private string? _paymentErrorMessage;
    /// <summary>
    /// When true, the full list of offered methods is shown instead of the single selected one, and
    /// payment setup is blocked.
    /// </summary>
    private bool _isPaymentMethodListVisible;
    /// <summary>
    /// Cached copy of the profile's preferred method, used as the fallback when the current choice
    /// is missing or no longer offered.
    /// </summary>
    private string? _preferredPaymentMethod;
    /// <summary>
    /// Starts as an empty object so render code has a value before the first summary arrives;
    /// ApplyPaymentSummaryAsync replaces it with the entry matching the summary's CurrencyId.
    /// </summary>
    private CurrencySyncDto _currency = new();
    /// <summary>
    /// Only ever holds a setup response that carries a Stripe payment intent; redirect-style
    /// responses navigate away instead of being stored.
    /// </summary>
    private PaymentSetupResponseDto? _paymentAction;
    /// <summary>
    /// The intent last passed to initStripe, so later renders do not initialize the same intent
    /// again.
    /// </summary>
    private string? _initializedStripePaymentIntent;
    /// <summary>
    /// Both keys use the membership|method|voucher|version format built in StartPaymentSetupAsync.
    /// The first marks a request in flight, and the second marks the request whose intent is in
    /// _paymentAction.
    /// </summary>
    private string? _paymentSetupInProgressKey;
    private string? _resolvedPaymentSetupKey;
    /// <summary>
    /// Reported from JS; while an intent exists and this is false, the pay button stays disabled.
    /// </summary>
    private bool _isStripePaymentElementComplete;
    /// <summary>
    /// Set when the country changes, so that the state pick that follows is still treated as a
    /// country change and refreshes the summary. Reset after a successful save.
    /// </summary>
    private bool _shouldRefreshSummaryAfterStateSelected;
    private CountryDto? _selectedCountry;
    private CountryStateDto? _selectedCountryState;
    /// <summary>
    /// Captured from the render tree; null while the form is hidden during Loading, which makes
    /// ValidateBillingInfoAsync a no-op.
    /// </summary>
    private MudForm? _billingInfoForm;
    /// <summary>
    /// Created lazily and passed to initStripe so JS can call OnStripePaymentElementChanged;
    /// released in Dispose.
    /// </summary>
    private DotNetObjectReference<PricingSummary>? _stripePaymentElementDotNetReference;
    /// <summary>
    /// Owned by the pending debounced billing save; a newer edit cancels it and replaces it.
    /// </summary>
    private CancellationTokenSource? _billingInfoDebounceCts;
    /// <summary>
    /// Owned by the current QueuePaymentSetupAsync call; the finally blocks there compare
    /// references to see whether the call still owns it.
    /// </summary>
    private CancellationTokenSource? _paymentSetupDebounceCts;
    /// <summary>
    /// Incremented on every accepted edit and on each parameter set. Async saves capture it and
    /// discard their result if it moved. It is also part of the setup key, so any edit forces a new
    /// setup request.
    /// </summary>
    private int _billingInfoChangeVersion;
    /// <summary>
    /// Validation is deferred to OnAfterRenderAsync because fields shown or hidden by the current
    /// change, such as the state dropdown, exist only after the render.
    /// </summary>
    private bool _shouldValidateBillingInfoAfterRender;
    /// <summary>
    /// Captured once when the component is created; it drives the translated country names and the
    /// terms link.
    /// </summary>
    private readonly string _langCode = CultureInfo.CurrentUICulture.Name;
    /// <summary>
    /// The state is required only when the selected country has states. For example, a country with
    /// an empty States list is complete with name and zipcode, while one with three states and none
    /// picked is incomplete. Whitespace-only text counts as empty.
    /// </summary>
    private bool _isBillingInfoComplete =>
        !string.IsNullOrWhiteSpace(_updatePayment.Firstname) &&
        !string.IsNullOrWhiteSpace(_updatePayment.Lastname) &&
        !string.IsNullOrWhiteSpace(_updatePayment.Zipcode) &&
        _selectedCountry is not null &&
        (_selectedCountry.States is null || _selectedCountry.States.Count == 0 || _selectedCountryState is not null);
    private bool _isBillingInfoSaved => _billingInfoState == BillingInfoState.Saved;
    /// <summary>
    /// SetupPending and SettingUp both count as loading, for the spinner and for the disabled
    /// flags.
    /// </summary>
    private bool _isPaymentSetupLoading => _paymentSetupState is PaymentSetupState.SetupPending or PaymentSetupState.SettingUp;
    private bool _isPaymentMethodDisabled => !_isBillingInfoSaved || _isPaymentSetupLoading;
    /// <summary>
    /// Redeeming or removing a voucher needs saved billing, a chosen method and no setup in
    /// progress.
    /// </summary>
    private bool _isVoucherActionDisabled => !_isBillingInfoSaved || string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod) || _isPaymentSetupLoading;
    #endregion

    /// <summary>
    /// Runs on first load and again whenever the route's MembershipId changes. Pending saves and
    /// setups are cancelled, and the version is bumped first, so work started for the previous
    /// parameters cannot apply its results here.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        CancelBillingInfoSave();
        CancelPaymentSetup();
        ClearPaymentAction();

        _billingInfoState = BillingInfoState.Loading;
        _isPaymentMethodListVisible = true;
        _paymentErrorMessage = null;
        _shouldRefreshSummaryAfterStateSelected = false;
        _billingInfoChangeVersion++;

        // Load the country list from the synced local data
        long langId = ClientHelpers.MapLanguageCode(_langCode);
        LocalDb localDb = await _dataService.LoadAsync();
        // Currencies are checked here too, because ApplyPaymentSummaryAsync looks them up right
        // after the summary arrives.
        if (localDb.Data?.Countries is null || localDb.Data?.Currencies is null)
        {
            throw new ArgumentException("Cannot load country list from local file.");
        }
        _countries = localDb.Data.Countries.Select(c => new CountryDto
        {
            Id = c.Id,
            Name = c.Translations?.Where(ct => ct.LanguageId == langId).Select(ct => ct.Translation).FirstOrDefault() ?? c.Name,
            States = c.States?.Select(cs => new CountryStateDto { Id = cs.Id, Name = cs.Name }).ToList(),
        }).ToList();

        PaymentPrepareResponseDto paymentDetails = await _paymentService.GetPaymentSummaryAsync(new PreparePaymentDto { MembershipId = MembershipId });
        _paymentDetails = paymentDetails;
        // A server error code sends the user back to the pricing page with that code in the query;
        // the state stays Loading because the page is being left.
        if (!string.IsNullOrEmpty(_paymentDetails?.ErrorCode))
        {
            _navigationManager.NavigateTo($"/pricing?ErrorCodeString={_paymentDetails.ErrorCode}", forceLoad: false);
            return;
        }
        // Without currency, membership and billing info the page cannot render a summary, so the
        // failure is thrown out of the lifecycle method.
        if (_paymentDetails is null || _paymentDetails.CurrencyId == 0 || _paymentDetails.SelectedMembership is null || _paymentDetails.UserBillingInfo is null)
        {
            throw new ArgumentException("Couldn't connect to the server.");
        }
        _paymentSetupDto.Newsletter = false;
        _paymentSetupDto.MembershipId = MembershipId;
        UserProfile userProfile = await _profileService.LoadAsync();
        _preferredPaymentMethod = userProfile.AppSettings.PreferredPaymentMethod;
        // Runs with refreshSummary at its default of true, which copies the stored billing fields
        // into the form model and selects the matching country and state.
        await ApplyPaymentSummaryAsync(_paymentDetails);
        // Picks the preferred method only if it is offered. For example, a preference "PayPal"
        // against offered ["card", "paypal"] yields "paypal", the offered spelling.
        _paymentSetupDto.PaymentMethod = GetInitialPaymentMethod(_paymentDetails.PaymentMethods, _preferredPaymentMethod);
        // With incomplete stored billing, the page waits for the user; the post-render validation
        // shows which required fields are empty.
        if (!_isBillingInfoComplete)
        {
            _billingInfoState = BillingInfoState.Incomplete;
            _paymentSetupState = PaymentSetupState.Disabled;
            _isPaymentMethodListVisible = true;
            _shouldValidateBillingInfoAfterRender = true;
            return;
        }

        // Stored billing that is already complete counts as Saved without a save round trip.
        // PreparePaymentSetupAfterBillingSave may then leave SetupPending, which the first
        // OnAfterRenderAsync turns into an actual setup request.
        _billingInfoState = BillingInfoState.Saved;
        _shouldValidateBillingInfoAfterRender = true;
        PreparePaymentSetupAfterBillingSave();
    }

    /// <summary>
    /// Does three jobs in order: deferred form validation, starting a pending payment setup, and
    /// initializing Stripe once per new intent. Returning after the setup branch means Stripe
    /// initialization waits for the render that follows the setup result.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_shouldValidateBillingInfoAfterRender)
        {
            // The flag is cleared before awaiting, so the re-render triggered below does not
            // validate again.
            _shouldValidateBillingInfoAfterRender = false;
            await ValidateBillingInfoAsync();
            await InvokeAsync(StateHasChanged);
        }

        if (_paymentSetupState == PaymentSetupState.SetupPending)
        {
            // A zero delay moves the state straight to SettingUp, so the render this causes does
            // not enter the branch again.
            await QueuePaymentSetupAsync(0);
            await InvokeAsync(StateHasChanged);
            return;
        }

        if (!string.IsNullOrWhiteSpace(_paymentAction?.PaymentIntent))
        {
            // Reinitializes only for an intent not yet handed to JS; ClearPaymentAction resets the
            // recorded intent, so the next intent is initialized again.
            if (_initializedStripePaymentIntent != _paymentAction?.PaymentIntent)
            {
                // The publishable key comes from the synced local settings, and the element
                // colours come from the user's skin.
                LocalDb localDb = await _dataService.LoadAsync();
                UserProfile userProfile = await _profileService.LoadAsync();
                SkinColours colors = new(userProfile.AppSettings.SkinInternalName);
                await _jsRuntime.InvokeVoidAsync(
                    "initStripe",
                    _paymentAction?.PaymentIntent,
                    CytavanClientAuthenticationStateProvider.CurrentUser?.Email,
                    CultureInfo.CurrentUICulture.Name,
                    localDb.Data?.Settings?.StripePaymentKey,
                    colors.TertiaryColor,
                    colors.GreyColor,
                    colors.FontColor,
                    colors.ErrorColor,
                    colors.LogoColor,
                    GetStripePaymentElementReference());
                // Recorded only after the JS call returns; if the call throws, the intent stays
                // uninitialized and is retried on the next render.
                _initializedStripePaymentIntent = _paymentAction?.PaymentIntent;
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Cancels both debounces so no save or setup completes after the component is gone, and
    /// releases the reference given to JS.
    /// </summary>
    public void Dispose()
    {
        CancelBillingInfoSave();
        CancelPaymentSetup();
        _stripePaymentElementDotNetReference?.Dispose();
        GC.SuppressFinalize(this);
    }

    #region Pricing

    /// <summary>
    /// Reselecting the same country does nothing. A new country clears the state because states
    /// belong to a country, and it raises the flag that makes the later state pick refresh the
    /// summary too.
    /// </summary>
    private async Task OnCountrySelected(CountryDto country)
    {
        if (_selectedCountry?.Id == country.Id)
        {
            return;
        }
        _selectedCountry = country;
        _updatePayment.CountryId = country.Id;
        _selectedCountryState = null;
        _updatePayment.CountryStateId = null;
        _shouldRefreshSummaryAfterStateSelected = true;
        // The Country kind saves with a summary refresh, since price and tax can depend on the
        // country, and it re-validates after render because the state dropdown may appear or
        // vanish.
        await OnBillingInfoChangedAsync(BillingInfoChangeKind.Country);
    }

    /// <summary>
    /// Reselecting the same state does nothing.
    /// </summary>
    private async Task OnCountryStateSelected(Models.Country.CountryStateDto state)
    {
        if (_selectedCountryState?.Id == state.Id)
        {
            return;
        }
        _selectedCountryState = state;
        _updatePayment.CountryStateId = state.Id;
        // If the country changed since the last successful save, the state pick keeps the Country
        // kind. Otherwise it is a plain State change and does not refresh the summary.
        BillingInfoChangeKind changeKind = _shouldRefreshSummaryAfterStateSelected
            ? BillingInfoChangeKind.Country
            : BillingInfoChangeKind.State;
        await OnBillingInfoChangedAsync(changeKind);
    }

    private async Task OnBillingTextChangedAsync()
    {
        await OnBillingInfoChangedAsync(BillingInfoChangeKind.BillingText);
    }

    /// <summary>
    /// The single entry point for billing edits. It ignores input while Loading. Otherwise it
    /// invalidates older saves and setups, and drops any payment intent because that intent was
    /// created for the old billing data. It then sets Incomplete or CompleteUnsaved and, when the
    /// form is complete, starts the debounced save.
    /// </summary>
    private async Task OnBillingInfoChangedAsync(BillingInfoChangeKind changeKind)
    {
        if (_billingInfoState == BillingInfoState.Loading)
        {
            return;
        }

        // Captured before any await, so this edit's save can tell whether a later edit overtook
        // it.
        int changeVersion = ++_billingInfoChangeVersion;
        _paymentErrorMessage = null;
        CancelBillingInfoSave();
        CancelPaymentSetup();
        ClearPaymentAction();
        // Validates immediately so the form shows errors as the user types; completeness itself is
        // read from _isBillingInfoComplete, not from the form result.
        await ValidateBillingInfoAsync();
        if (!_isBillingInfoComplete)
        {
            _billingInfoState = BillingInfoState.Incomplete;
            _paymentSetupState = PaymentSetupState.Disabled;
            _isPaymentMethodListVisible = true;
            if (changeKind == BillingInfoChangeKind.Country)
            {
                _shouldValidateBillingInfoAfterRender = true;
            }

            await InvokeAsync(StateHasChanged);
            return;
        }

        _billingInfoState = BillingInfoState.CompleteUnsaved;
        _paymentSetupState = PaymentSetupState.Disabled;
        // Keeps a chosen method collapsed while billing is unsaved; the list opens only when
        // nothing is chosen.
        _isPaymentMethodListVisible = string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod);
        if (changeKind == BillingInfoChangeKind.Country)
        {
            _shouldValidateBillingInfoAfterRender = true;
        }

        await InvokeAsync(StateHasChanged);
        bool refreshSummary = changeKind == BillingInfoChangeKind.Country;
        // Cancelled again because the awaits above let another edit run and start its own
        // debounce; only one debounce token should be stored at a time.
        CancelBillingInfoSave();
        CancellationTokenSource debounceCts = new();
        _billingInfoDebounceCts = debounceCts;
        // Not awaited, so the handler returns and the UI stays responsive during the one-second
        // wait.
        _ = SaveBillingInfoAndReloadPaymentAsync(changeVersion, refreshSummary, debounceCts);
    }

    /// <summary>
    /// Ignored while billing is unsaved or setup is loading. PayPal, Multibanco and prepayment wait
    /// in SelectionReady until the buy button is pressed. Other methods go to SetupPending and are
    /// set up at once, so the Stripe element appears without another click.
    /// </summary>
    private async Task OnPaymentMethodSelected(string paymentMethod)
    {
        if (_isPaymentMethodDisabled)
        {
            return;
        }

        _paymentSetupDto.PaymentMethod = paymentMethod;
        _isPaymentMethodListVisible = false;
        CancelPaymentSetup();
        ClearPaymentAction(IsRedirectPaymentSetup(paymentMethod)
            ? PaymentSetupState.SelectionReady
            : PaymentSetupState.SetupPending);
        // The preference is saved before setup starts, so a reload that interrupts the setup still
        // remembers the choice.
        await SavePreferredPaymentMethodAsync(paymentMethod);
        if (_paymentSetupState == PaymentSetupState.SetupPending)
        {
            await QueuePaymentSetupAsync(0);
            return;
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The options are MudPaper surfaces rather than buttons, so Enter, NumpadEnter and Space are
    /// mapped to the click action.
    /// </summary>
    private async Task OnPaymentMethodPressed(KeyboardEventArgs args, string paymentMethod)
    {
        if (args.Code is "Enter" or "NumpadEnter" or "Space")
        {
            await OnPaymentMethodSelected(paymentMethod);
        }
    }

    /// <summary>
    /// Reopening the list drops the current intent and any running setup. Setup stays blocked while
    /// the list is visible, because _isPaymentSetupActionDisabled checks
    /// _isPaymentMethodListVisible.
    /// </summary>
    private void ShowPaymentMethods()
    {
        if (_isPaymentMethodDisabled)
        {
            return;
        }

        CancelPaymentSetup();
        ClearPaymentAction(PaymentSetupState.SelectionReady);
        _isPaymentMethodListVisible = true;
    }

    private void OnChangePaymentMethodPressed(KeyboardEventArgs args)
    {
        if (args.Code is "Enter" or "NumpadEnter" or "Space")
        {
            ShowPaymentMethods();
        }
    }

    /// <summary>
    /// Validation callback for the required text inputs: it returns the localized message for blank
    /// or whitespace values and null when the value is accepted.
    /// </summary>
    private string? CheckForEmpty(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return _localizer["pricing_summary_validation_text"];
        }
        return null;
    }

    private async Task ValidateBillingInfoAsync()
    {
        if (_billingInfoForm is not null)
        {
            await _billingInfoForm.Validate();
        }
    }

    /// <summary>
    /// Request body for SetupPaymentAsync. Its VoucherCode holds the code the server last accepted,
    /// not what is typed in the voucher box.
    /// </summary>
    private readonly PaymentSetupDto _paymentSetupDto = new();
    /// <summary>
    /// Model bound to the form and sent as the update request. The voucher input writes here
    /// directly, without starting a billing save.
    /// </summary>
    private UpdatePaymentDto _updatePayment = new();

    /// <summary>
    /// Waits 1000 ms before saving; each new edit cancels the wait. For example, five keystrokes
    /// 200 ms apart cancel four waits, and one save runs about a second after the last key. Version
    /// checks before and after the save drop results that a newer edit has overtaken. A successful
    /// save then prepares and, if needed, starts payment setup.
    /// </summary>
    private async Task SaveBillingInfoAndReloadPaymentAsync(int changeVersion, bool refreshSummary, CancellationTokenSource debounceCts)
    {
        try
        {
            await Task.Delay(1000, debounceCts.Token);
            if (changeVersion != _billingInfoChangeVersion || debounceCts.IsCancellationRequested)
            {
                return;
            }

            // A false result means the save was overtaken or rejected; SaveBillingInfoAsync has
            // already set the state for both cases.
            if (!await SaveBillingInfoAsync(refreshSummary, changeVersion, debounceCts.Token))
            {
                return;
            }

            if (changeVersion != _billingInfoChangeVersion || debounceCts.IsCancellationRequested)
            {
                return;
            }

            // The save may have changed the offered methods, so the current choice is checked
            // again before setup is queued.
            PreparePaymentSetupAfterBillingSave();
            if (_paymentSetupState == PaymentSetupState.SetupPending)
            {
                await QueuePaymentSetupAsync(0);
                return;
            }

            await InvokeAsync(StateHasChanged);
        }
        catch (OperationCanceledException)
        {
            return;
        }
        finally
        {
            // A newer edit may already have stored its own token, so the field is cleared only if
            // it still holds this one.
            if (ReferenceEquals(_billingInfoDebounceCts, debounceCts))
            {
                _billingInfoDebounceCts = null;
            }
            debounceCts.Dispose();
        }
    }

    /// <summary>
    /// The default 350 ms delay shows SetupPending before the request; every call in this class
    /// passes 0 and goes straight to SettingUp. Redirect methods are never set up in advance. Only
    /// the call that still owns the token updates state and re-renders at the end.
    /// </summary>
    private async Task QueuePaymentSetupAsync(int delayMs = 350)
    {
        if (_isPaymentSetupActionDisabled)
        {
            return;
        }

        // For redirect methods, the buy button later calls StartPaymentSetupAsync directly, and
        // that call then navigates away.
        if (IsRedirectPaymentSetup(_paymentSetupDto.PaymentMethod))
        {
            CancelPaymentSetup();
            ClearPaymentAction(PaymentSetupState.SelectionReady);
            await InvokeAsync(StateHasChanged);
            return;
        }

        CancelPaymentSetup();
        CancellationTokenSource debounceCts = new();
        _paymentSetupDebounceCts = debounceCts;
        _paymentSetupState = delayMs > 0 ? PaymentSetupState.SetupPending : PaymentSetupState.SettingUp;
        await InvokeAsync(StateHasChanged);
        try
        {
            if (delayMs > 0)
            {
                await Task.Delay(delayMs, debounceCts.Token);
            }

            await StartPaymentSetupAsync(debounceCts.Token);
        }
        catch (OperationCanceledException)
        {
            // Cancel methods null the field, so this branch runs only when the call still owns the
            // token. That happens when the cancellation came from elsewhere. The state then falls
            // back to SetupPending, or to SelectionReady when no method is chosen.
            if (ReferenceEquals(_paymentSetupDebounceCts, debounceCts) && _isBillingInfoSaved)
            {
                _paymentSetupState = string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod)
                    ? PaymentSetupState.SelectionReady
                    : PaymentSetupState.SetupPending;
            }
        }
        catch
        {
            if (ReferenceEquals(_paymentSetupDebounceCts, debounceCts))
            {
                _paymentSetupState = PaymentSetupState.Failed;
            }
        }
        finally
        {
            // Ownership is read before the field is cleared; only the current call re-renders, so
            // stale calls do not repaint.
            bool wasCurrent = ReferenceEquals(_paymentSetupDebounceCts, debounceCts);
            if (wasCurrent)
            {
                _paymentSetupDebounceCts = null;
            }
            debounceCts.Dispose();
            if (wasCurrent)
            {
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    /// <summary>
    /// Builds a key from membership, method, voucher and change version, for example "42|card||7"
    /// with no voucher. An identical request already in flight, or already resolved with a stored
    /// action, just reports Ready. Otherwise it calls the service once. The response's first
    /// recognized kind then decides the outcome: navigate away, keep a Stripe intent, or fail.
    /// </summary>
    private async Task StartPaymentSetupAsync(CancellationToken cancellationToken = default)
    {
        if (_isPaymentSetupActionDisabled)
        {
            return;
        }

        _paymentErrorMessage = null;
        string paymentSetupKey = string.Join(
            "|",
            [
                _paymentSetupDto.MembershipId,
                _paymentSetupDto.PaymentMethod,
                _paymentSetupDto.VoucherCode,
                _billingInfoChangeVersion
            ]);
        if (_paymentSetupInProgressKey == paymentSetupKey ||
            (_resolvedPaymentSetupKey == paymentSetupKey && _hasPaymentAction))
        {
            _paymentSetupState = PaymentSetupState.Ready;
            return;
        }

        // Checked before ClearPaymentAction, so a cancelled call does not wipe an action that is
        // still valid.
        cancellationToken.ThrowIfCancellationRequested();
        ClearPaymentAction(PaymentSetupState.SettingUp);
        await InvokeAsync(StateHasChanged);

        // Cleared in the finally, whether the request succeeds, throws or is cancelled, so a
        // failed request never blocks a retry with the same key.
        _paymentSetupInProgressKey = paymentSetupKey;
        PaymentSetupResponseDto? paymentAction;
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            paymentAction = await _paymentService.SetupPaymentAsync(_paymentSetupDto);
            // A response that arrives after cancellation is discarded, because the billing or
            // method it was built for has changed.
            cancellationToken.ThrowIfCancellationRequested();
        }
        finally
        {
            _paymentSetupInProgressKey = null;
        }

        // A missing response is treated as a general failure and returns the user to pricing with
        // the default error code.
        if (paymentAction is null)
        {
            _paymentErrorMessage = null;
            _paymentSetupState = PaymentSetupState.Failed;
            _navigationManager.NavigateTo($"/pricing?ErrorCodeString={ErrorConstants.DefaultError}", forceLoad: false);
            return;
        }

        if (!string.IsNullOrWhiteSpace(paymentAction.ErrorCode))
        {
            _paymentSetupState = PaymentSetupState.Failed;
            // Invalid billing information is the one error that stays on the page: it marks
            // billing as SaveFailed, shows the localized message and re-validates the form. Every
            // other code goes back to the pricing page.
            if (paymentAction.ErrorCode == "PaymentSystemError.InvalidBillingInformation")
            {
                _paymentErrorMessage = _localizer[paymentAction.ErrorCode];
                _billingInfoState = BillingInfoState.SaveFailed;
                await ValidateBillingInfoAsync();
                await InvokeAsync(StateHasChanged);
                return;
            }
            _paymentErrorMessage = null;
            _navigationManager.NavigateTo($"/pricing?ErrorCodeString={paymentAction.ErrorCode}", forceLoad: false);
            return;
        }

        // The first matching kind of response wins. Bank transfer and Multibanco details travel as
        // JSON in the route, URL-encoded so each fits into one path segment.
        if (paymentAction.BankTransferDetails is not null)
        {
            string transferDetailsDto = JsonSerializer.Serialize(paymentAction.BankTransferDetails);
            _navigationManager.NavigateTo($"/pricing/prepayment/{Uri.EscapeDataString(transferDetailsDto)}");
            return;
        }
        if (paymentAction.MultibancoDetails is not null)
        {
            string transferDetailsDto = JsonSerializer.Serialize(paymentAction.MultibancoDetails);
            // Unlike the bank transfer route, this one uses HttpUtility.UrlEncode, which encodes
            // spaces as '+' rather than '%20'.
            _navigationManager.NavigateTo($"/pricing/multibanco/{HttpUtility.UrlEncode(transferDetailsDto)}");
            return;
        }
        if (!string.IsNullOrWhiteSpace(paymentAction.PaypalUri))
        {
            _navigationManager.NavigateTo(paymentAction.PaypalUri, forceLoad: false);
            return;
        }
        // The key is stored with the intent so a repeat request with the same key is answered as
        // Ready. The completion flag starts false until JS reports the payment element complete.
        if (!string.IsNullOrWhiteSpace(paymentAction.PaymentIntent))
        {
            _resolvedPaymentSetupKey = paymentSetupKey;
            _paymentAction = paymentAction;
            _isStripePaymentElementComplete = false;
            _paymentSetupState = PaymentSetupState.Ready;
            return;
        }
        // A response with no error and none of the known payloads leaves setup Failed and
        // re-validates the form; the Validate call is not awaited.
        _paymentSetupState = PaymentSetupState.Failed;
        _billingInfoForm?.Validate();
    }

    /// <summary>
    /// Used both for redeeming and, through ClearVoucherAsync, for removing a voucher. It sends the
    /// full billing data with the typed code. On success, the old intent is dropped because its
    /// price no longer applies, the whole summary is reapplied and setup is prepared again. A
    /// rejected code shows the error and clears the typed code, and billing stays Saved because
    /// only the voucher failed.
    /// </summary>
    private async Task ApplyVoucherAsync()
    {
        CancelBillingInfoSave();
        // Only the token is cancelled here; the in-progress key is cleared later, once a new
        // summary has been applied.
        CancelPaymentSetupToken();
        await ValidateBillingInfoAsync();
        if (!_isBillingInfoComplete)
        {
            _billingInfoState = BillingInfoState.Incomplete;
            _isPaymentMethodListVisible = true;
            return;
        }

        _billingInfoState = BillingInfoState.Saving;
        await InvokeAsync(StateHasChanged);

        UpdatePaymentDto updateSummaryDetails = new()
        {
            MembershipId = _updatePayment.MembershipId,
            Firstname = _updatePayment.Firstname,
            Lastname = _updatePayment.Lastname,
            Zipcode = _updatePayment.Zipcode,
            CountryId = _updatePayment.CountryId,
            CountryStateId = _updatePayment.CountryStateId,
            VoucherCode = _updatePayment.VoucherCode
        };

        PaymentPrepareResponseDto paymentDetails = await _paymentService.UpdatePaymentSummaryAsync(updateSummaryDetails);
        if (!string.IsNullOrEmpty(paymentDetails.ErrorCode))
        {
            _paymentErrorMessage = _localizer[paymentDetails.ErrorCode];
            _updatePayment.VoucherCode = null;
            _billingInfoState = BillingInfoState.Saved;
            await InvokeAsync(StateHasChanged);
            return;
        }
        ClearPaymentAction();
        _paymentSetupInProgressKey = null;
        _paymentErrorMessage = null;
        // The refresh also copies the accepted voucher into _paymentSetupDto, which changes the
        // setup key and forces a new setup request.
        await ApplyPaymentSummaryAsync(paymentDetails);
        _billingInfoState = BillingInfoState.Saved;
        _shouldRefreshSummaryAfterStateSelected = false;
        _shouldValidateBillingInfoAfterRender = true;
        await InvokeAsync(StateHasChanged);
        PreparePaymentSetupAfterBillingSave();
        if (_paymentSetupState == PaymentSetupState.SetupPending)
        {
            await QueuePaymentSetupAsync(0);
            return;
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns true only when the server accepted the data and the result was applied. It returns
    /// false when a newer edit overtook this one, before or after the request, or when the server
    /// returned an error code. The request itself takes no token, so cancellation is checked once
    /// its response arrives.
    /// </summary>
    private async Task<bool> SaveBillingInfoAsync(bool refreshSummary, int changeVersion, CancellationToken cancellationToken)
    {
        if (changeVersion != _billingInfoChangeVersion)
        {
            return false;
        }

        // Saving is shown while the request runs; callers check the version again afterwards,
        // because this method's awaits let other edits run.
        _billingInfoState = BillingInfoState.Saving;
        await InvokeAsync(StateHasChanged);

        UpdatePaymentDto updateSummaryDetails = new()
        {
            MembershipId = _updatePayment.MembershipId,
            Firstname = _updatePayment.Firstname,
            Lastname = _updatePayment.Lastname,
            Zipcode = _updatePayment.Zipcode,
            CountryId = _updatePayment.CountryId,
            CountryStateId = _updatePayment.CountryStateId,
            VoucherCode = _updatePayment.VoucherCode
        };

        PaymentPrepareResponseDto paymentDetails = await _paymentService.UpdatePaymentSummaryAsync(updateSummaryDetails);
        cancellationToken.ThrowIfCancellationRequested();
        if (changeVersion != _billingInfoChangeVersion)
        {
            return false;
        }
        if (!string.IsNullOrEmpty(paymentDetails.ErrorCode))
        {
            string errorCode = paymentDetails.ErrorCode;
            _paymentErrorMessage = string.IsNullOrWhiteSpace(errorCode) ? null : _localizer[errorCode];
            // The typed voucher is cleared along with the failed save, so the next save does not
            // resend it.
            _updatePayment.VoucherCode = null;
            _billingInfoState = BillingInfoState.SaveFailed;
            _paymentSetupState = PaymentSetupState.Disabled;
            await InvokeAsync(StateHasChanged);
            return false;
        }
        if (paymentDetails.CurrencyId == 0 || paymentDetails.SelectedMembership is null)
        {
            throw new ArgumentException("Couldn't connect to the server.");
        }
        // With refreshSummary false, after text or same-country state edits, the shown summary and
        // the form keep their current values. Only currency, voucher and membership id are taken
        // from the response.
        await ApplyPaymentSummaryAsync(paymentDetails, refreshSummary);
        _billingInfoState = BillingInfoState.Saved;
        _paymentErrorMessage = null;
        _shouldRefreshSummaryAfterStateSelected = false;
        _shouldValidateBillingInfoAfterRender = true;
        await InvokeAsync(StateHasChanged);
        return true;
    }

    /// <summary>
    /// With refreshSummary true, the form fields are overwritten with the server's billing info,
    /// which replaces typed text; so it runs only on load, after a country change and after voucher
    /// changes. A missing country id becomes 0, which selects no country.
    /// </summary>
    private async Task ApplyPaymentSummaryAsync(PaymentPrepareResponseDto paymentDetails, bool refreshSummary = true)
    {
        if (refreshSummary)
        {
            _paymentDetails = paymentDetails;
        }

        LocalDb localDb = await _dataService.LoadAsync();
        if (localDb.Data?.Currencies is null)
        {
            throw new ArgumentException("Cannot load currency list from local file.");
        }
        // First throws if the summary's currency id is not in the local list.
        _currency = localDb.Data.Currencies.Where(c => c.Id == paymentDetails.CurrencyId).Select(c => c).First();

        if (refreshSummary)
        {
            _updatePayment.Firstname = paymentDetails.UserBillingInfo?.Firstname;
            _updatePayment.Lastname = paymentDetails.UserBillingInfo?.Lastname;
            _updatePayment.Zipcode = paymentDetails.UserBillingInfo?.Zipcode;
            _updatePayment.CountryId = paymentDetails.UserBillingInfo?.CountryId ?? 0;
            _updatePayment.CountryStateId = paymentDetails.UserBillingInfo?.CountryStateId;
            _selectedCountry = _countries?.Where(c => c.Id == _updatePayment.CountryId).FirstOrDefault();
            _selectedCountryState = _selectedCountry?.States?.Where(c => c.Id == _updatePayment.CountryStateId).FirstOrDefault();
        }

        // The voucher is always taken from the response, so setup uses the code the server
        // accepted, or none.
        _updatePayment.VoucherCode = paymentDetails.VoucherCode;
        _paymentSetupDto.VoucherCode = paymentDetails.VoucherCode;

        // Falls back to the membership of the current summary when the response omits it.
        SelectedMembershipDto membership = paymentDetails.SelectedMembership ?? _paymentDetails?.SelectedMembership ?? throw new ArgumentException("Couldn't connect to the server.");
        _updatePayment.MembershipId = membership.Id;
    }

    /// <summary>
    /// Validates first so any field errors show, then checks the same gate as the button. It passes
    /// the pending-payment page URL, built from the app's base URI, to submitToStripe.
    /// </summary>
    private async Task PayNowClick()
    {
        await ValidateBillingInfoAsync();
        if (_isPaymentActionDisabled)
        {
            return;
        }

        string returnUrl = _navigationManager.BaseUri + "pricing/payment/pending";
        await _jsRuntime.InvokeVoidAsync("submitToStripe", returnUrl);
    }

    /// <summary>
    /// Called from JS through the reference given to initStripe; it re-renders only when the
    /// completeness actually changes.
    /// </summary>
    [JSInvokable]
    public async Task OnStripePaymentElementChanged(bool isComplete)
    {
        if (_isStripePaymentElementComplete == isComplete)
        {
            return;
        }

        _isStripePaymentElementComplete = isComplete;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Resets every intent-related field together. This way the next intent initializes Stripe
    /// again, and the setup dedupe cannot report Ready for an action that is gone. The state
    /// defaults to Disabled unless the caller names the next one.
    /// </summary>
    private void ClearPaymentAction(PaymentSetupState nextPaymentSetupState = PaymentSetupState.Disabled)
    {
        _paymentAction = null;
        _initializedStripePaymentIntent = null;
        _isStripePaymentElementComplete = false;
        _resolvedPaymentSetupKey = null;
        _paymentSetupState = nextPaymentSetupState;
    }

    /// <summary>
    /// The same reference is reused for every initStripe call and disposed once, in Dispose.
    /// </summary>
    private DotNetObjectReference<PricingSummary> GetStripePaymentElementReference()
    {
        _stripePaymentElementDotNetReference ??= DotNetObjectReference.Create(this);
        return _stripePaymentElementDotNetReference;
    }

    #endregion

    #region Preferred payment methods

    /// <summary>
    /// The preference is matched case-insensitively, but the offered spelling is returned, so later
    /// exact comparisons such as the list's selected check still match.
    /// </summary>
    private static string? GetInitialPaymentMethod(IEnumerable<string>? availablePaymentMethods, string? preferredPaymentMethod)
    {
        if (availablePaymentMethods is null || string.IsNullOrWhiteSpace(preferredPaymentMethod))
        {
            return null;
        }

        return availablePaymentMethods.FirstOrDefault(paymentMethod =>
            string.Equals(paymentMethod, preferredPaymentMethod, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Runs only once billing is saved. It keeps the current method if it is still offered,
    /// otherwise falls back to the preference. With no method, it opens the list in SelectionReady.
    /// With a method, redirect methods wait in SelectionReady, an existing intent is Ready, and
    /// anything else becomes SetupPending, which the caller or OnAfterRenderAsync turns into a
    /// request.
    /// </summary>
    private void PreparePaymentSetupAfterBillingSave()
    {
        if (!_isBillingInfoSaved)
        {
            return;
        }

        IEnumerable<string>? availablePaymentMethods = _paymentDetails?.PaymentMethods;
        if (availablePaymentMethods is null)
        {
            _paymentSetupDto.PaymentMethod = null;
        }
        else if (string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod) ||
                 !availablePaymentMethods.Contains(_paymentSetupDto.PaymentMethod, StringComparer.OrdinalIgnoreCase))
        {
            _paymentSetupDto.PaymentMethod = GetInitialPaymentMethod(availablePaymentMethods, _preferredPaymentMethod);
        }

        if (string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod))
        {
            _isPaymentMethodListVisible = true;
            _paymentSetupState = PaymentSetupState.SelectionReady;
            return;
        }

        _isPaymentMethodListVisible = false;
        _paymentSetupState = IsRedirectPaymentSetup(_paymentSetupDto.PaymentMethod)
            ? PaymentSetupState.SelectionReady
            : _hasPaymentAction
                ? PaymentSetupState.Ready
                : PaymentSetupState.SetupPending;
    }

    /// <summary>
    /// These three methods are completed by navigating away, so no intent is fetched for them
    /// before the buy button is pressed.
    /// </summary>
    private static bool IsRedirectPaymentSetup(string? paymentMethod)
    {
        return string.Equals(paymentMethod, "paypal", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(paymentMethod, "multibanco", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(paymentMethod, "prepayment", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Writes the profile only when the choice differs, and updates the cached preference so later
    /// fallbacks use the new method.
    /// </summary>
    private async Task SavePreferredPaymentMethodAsync(string? paymentMethod)
    {
        UserProfile userProfile = await _profileService.LoadAsync();
        if (userProfile.AppSettings.PreferredPaymentMethod == paymentMethod)
        {
            return;
        }

        userProfile.AppSettings.PreferredPaymentMethod = paymentMethod;
        _preferredPaymentMethod = paymentMethod;
        await _profileService.SaveAsync(userProfile);
    }
    #endregion

    #region Enums
    /// <summary>
    /// Loading while server data is applied; Incomplete when required fields are missing;
    /// CompleteUnsaved while the debounce waits; Saving during the request; Saved when the server
    /// accepted it; SaveFailed when the server rejected it.
    /// </summary>
    private enum BillingInfoState
    {
        Loading,
        Incomplete,
        CompleteUnsaved,
        Saving,
        Saved,
        SaveFailed
    }

    /// <summary>
    /// Country is the only kind that refreshes the summary from the server and re-validates after
    /// render.
    /// </summary>
    private enum BillingInfoChangeKind
    {
        BillingText,
        Country,
        State
    }

    /// <summary>
    /// Disabled until billing is saved; SelectionReady when a choice or the buy button is awaited;
    /// SetupPending and SettingUp while an intent is being fetched; Ready when payment can proceed;
    /// Failed when setup failed.
    /// </summary>
    private enum PaymentSetupState
    {
        Disabled,
        SelectionReady,
        SetupPending,
        SettingUp,
        Ready,
        Failed
    }
    #endregion

    #region Voucher
    /// <summary>
    /// An empty code sent through ApplyVoucherAsync removes the applied voucher.
    /// </summary>
    private async Task ClearVoucherAsync()
    {
        _updatePayment.VoucherCode = string.Empty;
        await ApplyVoucherAsync();
        StateHasChanged();
    }

    /// <summary>
    /// The save task's finally may dispose the same source again, which CancellationTokenSource
    /// tolerates.
    /// </summary>
    private void CancelBillingInfoSave()
    {
        _billingInfoDebounceCts?.Cancel();
        _billingInfoDebounceCts?.Dispose();
        _billingInfoDebounceCts = null;
    }

    /// <summary>
    /// Also forgets the in-progress key, so a request with the same key can start right away.
    /// </summary>
    private void CancelPaymentSetup()
    {
        _paymentSetupDebounceCts?.Cancel();
        _paymentSetupDebounceCts?.Dispose();
        _paymentSetupDebounceCts = null;
        _paymentSetupInProgressKey = null;
    }

    /// <summary>
    /// Unlike CancelPaymentSetup, this leaves the in-progress key in place, so a running request
    /// keeps blocking duplicates until its finally clears the key.
    /// </summary>
    private void CancelPaymentSetupToken()
    {
        _paymentSetupDebounceCts?.Cancel();
        _paymentSetupDebounceCts?.Dispose();
        _paymentSetupDebounceCts = null;
    }
    /// <summary>
    /// Setup needs a membership, saved billing, a collapsed method list and a chosen method.
    /// </summary>
    private bool _isPaymentSetupActionDisabled => _paymentSetupDto.MembershipId == 0 || !_isBillingInfoSaved || _isPaymentMethodListVisible || string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod);

    /// <summary>
    /// The latest full summary from the server; it drives the right-hand column and the method
    /// list, and is null until the first response.
    /// </summary>
    private PaymentPrepareResponseDto? _paymentDetails { get; set; } = null!;

    /// <summary>
    /// The pay button also needs the Ready state and, when an intent exists, a Stripe element that
    /// JS has reported complete.
    /// </summary>
    private bool _isPaymentActionDisabled
        => !_isBillingInfoSaved ||
           _isPaymentMethodListVisible ||
           string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod) ||
           _paymentSetupState != PaymentSetupState.Ready ||
           (!string.IsNullOrWhiteSpace(_paymentAction?.PaymentIntent) && !_isStripePaymentElementComplete);
    private bool _hasPaymentAction => _paymentAction is not null;

    #endregion

    #region Rendering

    /// <summary>
    /// The render tree is built by hand. Each sequence number is a fixed literal, which Blazor's
    /// diffing relies on, so new nodes need fresh numbers rather than shifted ones. The left column
    /// always holds the form. The right column shows the summary only once a summary without an
    /// error and with a membership has loaded.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", _localizer["layout_pricing_lbl"].Value + " - " + _localizer["cytavan_lbl"].Value);
        builder.CloseComponent();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "pricing-main-wrapper");
        builder.OpenComponent<MudGrid>(6);
        builder.AddComponentParameter(7, "Class", "pricing-main-grid-main");
        builder.AddComponentParameter(8, "Spacing", 0);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(10);
            grid.AddComponentParameter(11, "xs", 6);
            grid.AddComponentParameter(12, "Class", "main-grid-left-side");
            grid.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudStack>(14);
                item.AddComponentParameter(15, "Spacing", 0);
                item.AddAttribute(16, "ChildContent", (RenderFragment)RenderCheckoutForm);
                item.CloseComponent();
            }));
            grid.CloseComponent();
            grid.OpenComponent<MudItem>(222);
            grid.AddComponentParameter(223, "xs", 6);
            grid.AddComponentParameter(224, "Class", "main-grid-right-side");
            grid.AddAttribute(225, "ChildContent", (RenderFragment)(item =>
            {
                // Guards the summary renderers, which use null-forgiving access to
                // SelectedMembership.
                if (_paymentDetails is not null && string.IsNullOrEmpty(_paymentDetails.ErrorCode) && _paymentDetails.SelectedMembership is not null)
                {
                    item.OpenComponent<MudStack>(226);
                    item.AddComponentParameter(227, "Spacing", 0);
                    item.AddComponentParameter(228, "Class", "checkout-summary");
                    item.AddAttribute(229, "ChildContent", (RenderFragment)RenderCheckoutSummary);
                    item.CloseComponent();
                }
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the billing heading and form, the method heading and options, then either a loading
    /// panel or the Stripe element container. The form is skipped while Loading, so the form
    /// reference stays null until then.
    /// </summary>
    private void RenderCheckoutForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "billing-info-container");
        builder.OpenComponent<MudGrid>(20);
        builder.AddComponentParameter(21, "Spacing", 0);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(23);
            grid.AddComponentParameter(24, "xs", 8);
            grid.AddComponentParameter(25, "Class", "mud-width-full mb-2");
            grid.AddAttribute(26, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanPlainText>(27);
                item.AddComponentParameter(28, "Class", "white-header-text");
                item.AddComponentParameter(29, "Typo", Typo.body2);
                item.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, _localizer["pricing_billing_information_text"].Value)));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "d-flex flex-row align-center");
        if (_billingInfoState != BillingInfoState.Loading)
        {
            builder.OpenComponent<MudForm>(36);
            builder.AddComponentParameter(37, "Model", _updatePayment);
            builder.AddComponentParameter(38, "ValidationDelay", 0);
            builder.AddComponentParameter(39, "Class", "mud-width-full");
            builder.AddAttribute(40, "ChildContent", (RenderFragment)RenderBillingInfoFields);
            // The captured reference is what ValidateBillingInfoAsync uses.
            builder.AddComponentReferenceCapture(133, value => _billingInfoForm = (MudForm)value);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(134, "<br>");

        builder.OpenComponent<MudGrid>(135);
        builder.AddComponentParameter(136, "Spacing", 0);
        builder.AddAttribute(137, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(138);
            grid.AddComponentParameter(139, "xs", 8);
            grid.AddComponentParameter(140, "Class", "mud-width-full mb-2");
            grid.AddAttribute(141, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanPlainText>(142);
                item.AddComponentParameter(143, "Class", "white-header-text");
                item.AddComponentParameter(144, "Typo", Typo.body2);
                item.AddAttribute(145, "ChildContent", (RenderFragment)(text => text.AddContent(146, _localizer["pricing_choose_payment_method_text"].Value)));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        if (_paymentDetails?.PaymentMethods is not null)
        {
            RenderPaymentMethods(builder);
        }

        // Redirect methods never show the spinner. The early return keeps the Stripe container out
        // of the tree while a new intent is being fetched.
        if (_isPaymentSetupLoading && !IsRedirectPaymentSetup(_paymentSetupDto.PaymentMethod))
        {
            builder.OpenComponent<MudDivider>(205);
            builder.AddComponentParameter(206, "Class", "checkout-section-divider mt-5 mb-4");
            builder.CloseComponent();
            builder.OpenComponent<MudStack>(208);
            builder.AddComponentParameter(209, "Spacing", 0);
            builder.AddComponentParameter(210, "Class", "checkout-action-panel checkout-action-panel--loading");
            builder.AddAttribute(211, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenElement(212, "div");
                stack.AddAttribute(213, "class", "checkout-loading-animation");
                stack.OpenComponent<CytavanLoading>(215);
                stack.AddComponentParameter(216, "Size", 56);
                stack.CloseComponent();
                stack.CloseElement();
            }));
            builder.CloseComponent();
            return;
        }

        // Rendered whenever an intent exists, so the container is in the page before
        // OnAfterRenderAsync calls initStripe.
        if (!string.IsNullOrWhiteSpace(_paymentAction?.PaymentIntent))
        {
            builder.OpenComponent<MudDivider>(217);
            builder.AddComponentParameter(218, "Class", "checkout-section-divider mt-5 mb-4");
            builder.CloseComponent();
            builder.AddMarkupContent(220, "<div id=\"payment-form\" class=\"checkout-action-panel\"><div id=\"payment-element\" data-permanent></div>\r\n<div id=\"payment-message\" class=\"hidden\"></div></div>");
        }
    }

    /// <summary>
    /// With Immediate set, each keystroke updates the model and calls the change handler, and the
    /// handler's debounce limits the saves. The country dropdown appears once countries are loaded,
    /// and the state dropdown only for countries that have states.
    /// </summary>
    private void RenderBillingInfoFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(41);
        builder.AddComponentParameter(42, "Spacing", 0);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(44);
            grid.AddComponentParameter(45, "xs", 6);
            grid.AddComponentParameter(46, "Class", "mud-width-full pr-1");
            grid.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanInput<string>>(48);
                item.AddComponentParameter(49, "InputLabel", _localizer["general_first_name_text"].Value);
                item.AddComponentParameter(50, "Placeholder", _localizer["myaccount_billingInfo_firstname_text"].Value);
                item.AddComponentParameter(51, "Immediate", true);
                item.AddComponentParameter(52, "Required", true);
                item.AddComponentParameter(53, "Validation", new Func<string, string?>(CheckForEmpty));
                item.AddComponentParameter(54, "MaxLength", AccountConstants.BillingInfoMaxLength);
                item.AddComponentParameter(55, "Value", _updatePayment.Firstname);
                item.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    _updatePayment.Firstname = value;
                    await OnBillingTextChangedAsync();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(58);
            grid.AddComponentParameter(59, "xs", 6);
            grid.AddComponentParameter(60, "Class", "mud-width-full pl-1");
            grid.AddAttribute(61, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanInput<string>>(62);
                item.AddComponentParameter(63, "InputLabel", _localizer["general_last_name_text"].Value);
                item.AddComponentParameter(64, "Placeholder", _localizer["myaccount_billingInfo_lastname_text"].Value);
                item.AddComponentParameter(65, "Immediate", true);
                item.AddComponentParameter(66, "Required", true);
                item.AddComponentParameter(67, "Validation", new Func<string, string?>(CheckForEmpty));
                item.AddComponentParameter(68, "MaxLength", AccountConstants.BillingInfoMaxLength);
                item.AddComponentParameter(69, "Value", _updatePayment.Lastname);
                item.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    _updatePayment.Lastname = value;
                    await OnBillingTextChangedAsync();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(72);
            grid.AddComponentParameter(73, "xs", 6);
            grid.AddComponentParameter(74, "Class", "mud-width-full pr-1");
            grid.AddAttribute(75, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanInput<string>>(76);
                item.AddComponentParameter(77, "InputLabel", _localizer["general_zip_code_text"].Value);
                item.AddComponentParameter(78, "Placeholder", _localizer["myaccount_billingInfo_zip_text"].Value);
                item.AddComponentParameter(79, "Immediate", true);
                item.AddComponentParameter(80, "Required", true);
                item.AddComponentParameter(81, "Validation", new Func<string, string?>(CheckForEmpty));
                item.AddComponentParameter(82, "MaxLength", AccountConstants.ZipcodeMaxLength);
                item.AddComponentParameter(83, "Value", _updatePayment.Zipcode);
                item.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    _updatePayment.Zipcode = value;
                    await OnBillingTextChangedAsync();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(86);
            grid.AddComponentParameter(87, "Class", "cytavan-client-dropdown pl-1");
            grid.AddComponentParameter(88, "xs", 6);
            grid.AddAttribute(89, "ChildContent", (RenderFragment)(item =>
            {
                if (_countries is null)
                {
                    return;
                }

                item.OpenComponent<CytavanPlainText>(90);
                item.AddComponentParameter(91, "Class", "d-block billing-info-container__dropdown-label");
                item.AddComponentParameter(92, "Typo", Typo.inherit);
                item.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, _localizer["general_country_lbl"].Value)));
                item.CloseComponent();
                item.OpenComponent<CytavanDropdown<CountryDto>>(95);
                item.AddComponentParameter(96, "Required", true);
                item.AddComponentParameter(97, "Value", _selectedCountry);
                item.AddComponentParameter(98, "Placeholder", _localizer["myaccount_billingInfo_country_text"].Value);
                item.AddComponentParameter(99, "ToStringFunc", new Func<CountryDto?, string?>(country => country?.Name));
                item.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<CountryDto>(this, OnCountrySelected));
                item.AddComponentParameter(101, "SelectionOnEnter", "true");
                item.AddComponentParameter(102, "IsClient", true);
                item.AddAttribute(103, "ChildContent", (RenderFragment)(dropdown =>
                {
                    foreach (CountryDto country in _countries)
                    {
                        dropdown.OpenComponent<CytavanDropdownItem<CountryDto>>(104);
                        dropdown.AddComponentParameter(105, "Class", "dropdown-item-divider-blue");
                        dropdown.AddComponentParameter(106, "Value", country);
                        dropdown.AddAttribute(107, "ChildContent", (RenderFragment)(content => content.AddContent(108, country.Name)));
                        dropdown.CloseComponent();
                    }
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(110);
            grid.AddComponentParameter(111, "Class", "cytavan-client-dropdown pr-1");
            grid.AddComponentParameter(112, "xs", 6);
            grid.AddAttribute(113, "ChildContent", (RenderFragment)(item =>
            {
                // Read from the selected country on each render, so a country change shows or
                // hides this dropdown on the next render.
                List<CountryStateDto>? countryStates = _selectedCountry?.States;
                if (countryStates is null || countryStates.Count == 0)
                {
                    return;
                }

                item.OpenComponent<CytavanPlainText>(114);
                item.AddComponentParameter(115, "Class", "d-block billing-info-container__dropdown-label");
                item.AddComponentParameter(116, "Typo", Typo.inherit);
                item.AddAttribute(117, "ChildContent", (RenderFragment)(text => text.AddContent(118, _localizer["general_state_text"].Value)));
                item.CloseComponent();
                item.OpenComponent<CytavanDropdown<CountryStateDto>>(119);
                item.AddComponentParameter(120, "Required", true);
                item.AddComponentParameter(121, "Value", _selectedCountryState);
                item.AddComponentParameter(122, "Placeholder", _localizer["myaccount_billingInfo_state_text"].Value);
                item.AddComponentParameter(123, "ToStringFunc", new Func<CountryStateDto?, string?>(state => state?.Name));
                item.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<CountryStateDto>(this, OnCountryStateSelected));
                item.AddComponentParameter(125, "SelectionOnEnter", "true");
                item.AddComponentParameter(126, "IsClient", true);
                item.AddAttribute(127, "ChildContent", (RenderFragment)(dropdown =>
                {
                    foreach (CountryStateDto state in countryStates)
                    {
                        dropdown.OpenComponent<CytavanDropdownItem<CountryStateDto>>(128);
                        dropdown.AddComponentParameter(129, "Class", "dropdown-item-divider-blue");
                        dropdown.AddComponentParameter(130, "Value", state);
                        dropdown.AddAttribute(131, "ChildContent", (RenderFragment)(content => content.AddContent(132, state.Name)));
                        dropdown.CloseComponent();
                    }
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Collapsed, it shows only the chosen method, and a click reopens the list. Otherwise it lists
    /// every offered method. Card shows brand marks, and others show a logo found by method name.
    /// Labels use the key "PaymentMethod." plus the method name. The disabled class and
    /// aria-disabled follow the saved billing state.
    /// </summary>
    private void RenderPaymentMethods(RenderTreeBuilder builder)
    {
        builder.OpenElement(147, "div");
        builder.AddAttribute(148, "class", "payment-method-options " + (!_isBillingInfoSaved ? "payment-method-options--disabled" : null));
        builder.AddAttribute(149, "aria-disabled", !_isBillingInfoSaved);
        if (!_isPaymentMethodListVisible && !string.IsNullOrWhiteSpace(_paymentSetupDto.PaymentMethod))
        {
            builder.OpenComponent<MudPaper>(151);
            builder.AddComponentParameter(152, "Width", "100%");
            builder.AddComponentParameter(153, "Elevation", 0);
            builder.AddComponentParameter(154, "Class", "payment-method-option selected d-flex px-4 justify-space-between align-center " + (_isPaymentMethodDisabled ? "disabled" : null));
            builder.AddComponentParameter(155, "Height", "40px");
            builder.AddComponentParameter(156, "Style", "background-color: var(--tertiary-color);");
            builder.AddComponentParameter(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPaymentMethods));
            builder.AddComponentParameter(158, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnChangePaymentMethodPressed));
            builder.AddComponentParameter(159, "tabindex", "0");
            builder.AddAttribute(160, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(161, "div");
                paper.AddAttribute(162, "class", "payment-method-option__content");
                if (string.Equals(_paymentSetupDto.PaymentMethod, "card", StringComparison.OrdinalIgnoreCase))
                {
                    paper.AddMarkupContent(164, "<div class=\"payment-method-option__card-brands\" aria-hidden=\"true\"><div class=\"payment-method-option__card-brand payment-method-option__card-brand--mastercard\"></div>\r\n<div class=\"payment-method-option__card-brand payment-method-option__card-brand--visa\"></div>\r\n<div class=\"payment-method-option__card-brand payment-method-option__card-brand--amex\"></div>\r\n<div class=\"payment-method-option__card-brand payment-method-option__card-brand--discover\"></div></div>");
                }
                else
                {
                    paper.OpenComponent<MudImage>(165);
                    paper.AddComponentParameter(166, "Class", "payment-method-option__logo");
                    paper.AddComponentParameter(167, "Height", (int?)15);
                    paper.AddComponentParameter(168, "ObjectFit", ObjectFit.Contain);
                    paper.AddComponentParameter(169, "Src", "/images/icons/pricing/methods/" + _paymentSetupDto.PaymentMethod + ".svg?v=1");
                    paper.CloseComponent();
                }
                paper.CloseElement();
                paper.OpenElement(171, "div");
                paper.AddAttribute(172, "class", "payment-method-option__selected-action");
                paper.OpenComponent<CytavanPlainText>(174);
                paper.AddComponentParameter(175, "Class", "payment-method-option__label");
                paper.AddComponentParameter(176, "Typo", Typo.inherit);
                paper.AddAttribute(177, "ChildContent", (RenderFragment)(text => text.AddContent(178, _localizer["PaymentMethod." + _paymentSetupDto.PaymentMethod].Value)));
                paper.CloseComponent();
                paper.AddMarkupContent(179, "\r\n<div class=\"payment-method-option__chevron\"></div>");
                paper.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            // The caller renders this only when PaymentMethods is non-null.
            foreach (string paymentMethod in _paymentDetails!.PaymentMethods)
            {
                // An exact comparison is enough because the stored choice always comes from this
                // list or from GetInitialPaymentMethod, which returns the offered spelling.
                bool isSelected = _paymentSetupDto.PaymentMethod == paymentMethod;
                builder.OpenComponent<MudPaper>(180);
                builder.AddComponentParameter(181, "Width", "100%");
                builder.AddComponentParameter(182, "Elevation", 0);
                builder.AddComponentParameter(183, "Class", "payment-method-option d-flex px-4 justify-space-between align-center " + (isSelected ? "selected" : null) + " " + (_isPaymentMethodDisabled ? "disabled" : null));
                builder.AddComponentParameter(184, "Height", "40px");
                builder.AddComponentParameter(185, "Style", "background-color: var(--tertiary-color);");
                builder.AddComponentParameter(186, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPaymentMethodSelected(paymentMethod)));
                builder.AddComponentParameter(187, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, args => OnPaymentMethodPressed(args, paymentMethod)));
                builder.AddComponentParameter(188, "tabindex", "0");
                builder.AddAttribute(189, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenElement(190, "div");
                    paper.AddAttribute(191, "class", "payment-method-option__content");
                    if (string.Equals(paymentMethod, "card", StringComparison.OrdinalIgnoreCase))
                    {
                        paper.AddMarkupContent(193, "<div class=\"payment-method-option__card-brands\" aria-hidden=\"true\"><span class=\"payment-method-option__card-brand payment-method-option__card-brand--mastercard\"></span>\r\n<span class=\"payment-method-option__card-brand payment-method-option__card-brand--visa\"></span>\r\n<span class=\"payment-method-option__card-brand payment-method-option__card-brand--amex\"></span>\r\n<span class=\"payment-method-option__card-brand payment-method-option__card-brand--discover\"></span></div>");
                    }
                    else
                    {
                        paper.OpenComponent<MudImage>(194);
                        paper.AddComponentParameter(195, "Class", "payment-method-option__logo");
                        paper.AddComponentParameter(196, "Height", (int?)15);
                        paper.AddComponentParameter(197, "ObjectFit", ObjectFit.Contain);
                        paper.AddComponentParameter(198, "Src", "/images/icons/pricing/methods/" + paymentMethod + ".svg");
                        paper.CloseComponent();
                    }
                    paper.CloseElement();
                    paper.OpenComponent<CytavanPlainText>(200);
                    paper.AddComponentParameter(201, "Class", "payment-method-option__label");
                    paper.AddComponentParameter(202, "Typo", Typo.inherit);
                    paper.AddAttribute(203, "ChildContent", (RenderFragment)(text => text.AddContent(204, _localizer["PaymentMethod." + paymentMethod].Value)));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Lists the membership name, the monthly price and the localized features text. It then shows
    /// the recurring or one-off price text, a discount row, the total, and the buy or pay button
    /// with the terms lines. The voucher panel and error text appear only once billing is saved.
    /// </summary>
    private void RenderCheckoutSummary(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(230);
        builder.AddComponentParameter(231, "Spacing", 0);
        builder.AddComponentParameter(232, "Justify", Justify.SpaceBetween);
        builder.AddComponentParameter(233, "Class", "membership-name-with-pricing");
        builder.AddAttribute(234, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(235);
            grid.AddComponentParameter(236, "xs", 7);
            grid.AddComponentParameter(237, "Class", "mud-width-full");
            grid.AddAttribute(238, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanPlainText>(239);
                item.AddComponentParameter(240, "Class", "membership-name");
                item.AddComponentParameter(241, "Typo", Typo.h3);
                item.AddAttribute(242, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(243, "b");
                    text.AddContent(245, _paymentDetails!.SelectedMembership!.Name);
                    text.CloseElement();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(247);
            grid.AddComponentParameter(248, "xs", 5);
            grid.AddComponentParameter(249, "Class", "mud-width-full d-flex justify-end");
            grid.AddAttribute(250, "ChildContent", (RenderFragment)(item =>
            {
                if (_currency is null)
                {
                    return;
                }

                item.OpenComponent<CytavanPlainText>(251);
                item.AddComponentParameter(252, "Class", "membership-price-per-month");
                item.AddComponentParameter(253, "Typo", Typo.h3);
                item.AddAttribute(254, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(255, _currency.Symbol);
                    text.AddContent(256, " ");
                    // Formatting uses "N" with the currency's decimal places. For example, with 2
                    // places, 1234.5 shows as "1,234.50" under an en-US culture.
                    text.AddContent(257, _paymentDetails!.PurchasePricing?.MonthlyPriceDec.ToString($"N{_currency.DecimalPoints}"));
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(259);
            grid.AddComponentParameter(260, "xs", 9);
            grid.AddComponentParameter(261, "Class", "mud-width-full");
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(263);
            grid.AddComponentParameter(264, "xs", 3);
            grid.AddComponentParameter(265, "Class", "mud-width-full membership-per-month-text");
            grid.AddAttribute(266, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanPlainText>(267);
                item.AddComponentParameter(268, "Typo", Typo.inherit);
                item.AddAttribute(269, "ChildContent", (RenderFragment)(text => text.AddContent(270, _localizer["shop_per_month_text"].Value)));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(272);
        builder.AddComponentParameter(273, "Class", "right-side-divider");
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(275);
        builder.AddComponentParameter(276, "Class", "right-side-description");
        builder.AddComponentParameter(277, "Typo", Typo.inherit);
        builder.AddAttribute(278, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(279, "b");
            text.AddContent(281, _localizer["shop_product_description_features",
                _paymentDetails!.SelectedMembership!.RuntimeDays,
                _paymentDetails.CheatCount,
                _paymentDetails.GameCount].Value);
            text.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(282, "\r\n<br>");

        if (_paymentDetails!.SelectedMembership!.IsRecurring)
        {
            builder.OpenComponent<CytavanPlainText>(283);
            builder.AddComponentParameter(284, "Class", "right-side-description");
            builder.AddComponentParameter(285, "Typo", Typo.inherit);
            builder.AddAttribute(286, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(287, _localizer["shop_product_description_recurring_client",
                    _paymentDetails.SelectedMembership.RuntimeDays,
                    _paymentDetails.PurchasePricing?.OriginalPriceDec.ToString($"N{_currency.DecimalPoints}") ?? string.Empty,
                    _currency.Short ?? string.Empty].Value);
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<CytavanPlainText>(288);
            builder.AddComponentParameter(289, "Class", "right-side-description");
            builder.AddComponentParameter(290, "Typo", Typo.inherit);
            builder.AddAttribute(291, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(292, _localizer["shop_product_description_non_recurring_client",
                    _paymentDetails.PurchasePricing?.OriginalPriceDec.ToString($"N{_currency?.DecimalPoints}") ?? string.Empty,
                    _currency?.Short ?? string.Empty].Value);
            }));
            builder.CloseComponent();
        }

        // A null PurchasePricing makes the lifted comparison false, so the discount row is
        // skipped.
        if (_paymentDetails.PurchasePricing?.Discount > 0)
        {
            builder.OpenComponent<MudDivider>(293);
            builder.AddComponentParameter(294, "Class", "right-side-divider");
            builder.CloseComponent();
            builder.OpenComponent<MudGrid>(296);
            builder.AddComponentParameter(297, "Spacing", 0);
            builder.AddComponentParameter(298, "Justify", Justify.SpaceBetween);
            builder.AddAttribute(299, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(300);
                grid.AddComponentParameter(301, "xs", 6);
                grid.AddComponentParameter(302, "Class", "mud-width-full");
                grid.AddAttribute(303, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<CytavanPlainText>(304);
                    item.AddComponentParameter(305, "Class", "total-discount-text");
                    item.AddComponentParameter(306, "Typo", Typo.h3);
                    item.AddAttribute(307, "ChildContent", (RenderFragment)(text => text.AddContent(308, _localizer["shop_discount_label"].Value)));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.OpenComponent<MudItem>(310);
                grid.AddComponentParameter(311, "xs", 6);
                grid.AddComponentParameter(312, "Class", "mud-width-full d-flex justify-end");
                grid.AddAttribute(313, "ChildContent", (RenderFragment)(item =>
                {
                    if (_currency is null)
                    {
                        return;
                    }

                    item.OpenComponent<CytavanPlainText>(314);
                    item.AddComponentParameter(315, "Typo", Typo.h3);
                    item.AddAttribute(316, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(317, "- ");
                        text.AddContent(318, _currency.Symbol);
                        text.AddContent(319, " ");
                        text.AddContent(320, _paymentDetails.PurchasePricing.DiscountDec.ToString($"N{_currency.DecimalPoints}"));
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudDivider>(321);
        builder.AddComponentParameter(322, "Class", "right-side-divider");
        builder.CloseComponent();
        builder.OpenComponent<MudGrid>(324);
        builder.AddComponentParameter(325, "Spacing", 0);
        builder.AddComponentParameter(326, "Justify", Justify.SpaceBetween);
        builder.AddAttribute(327, "ChildContent", (RenderFragment)RenderTotal);
        builder.CloseComponent();

        // Without an intent, the button starts setup, which for redirect methods navigates away.
        // With an intent, it becomes the pay button calling PayNowClick.
        bool hasPaymentIntent = !string.IsNullOrWhiteSpace(_paymentAction?.PaymentIntent);
        builder.OpenElement(366, "div");
        // A null value makes Blazor omit the id attribute.
        builder.AddAttribute(367, "id", hasPaymentIntent ? "payment-submit" : null);
        builder.AddAttribute(368, "class", "checkout-payment-submit");
        builder.OpenComponent<CytavanButton>(370);
        builder.AddComponentParameter(371, "Text", _localizer[hasPaymentIntent ? "pricing_credit_card_btn" : "pricing_summary_btn_buynow_text"].Value);
        builder.AddComponentParameter(372, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(373, "FullWidth", false);
        builder.AddComponentParameter(374, "Width", "min(360px, 100%)");
        builder.AddComponentParameter(375, "ButtonType", hasPaymentIntent ? ButtonType.Button : ButtonType.Submit);
        // Without an intent, the button is also disabled while setup is loading, to avoid a second
        // request.
        builder.AddComponentParameter(376, "Disabled", hasPaymentIntent ? _isPaymentActionDisabled : _isPaymentSetupActionDisabled || _isPaymentSetupLoading);
        builder.AddComponentParameter(377, "Class", "px-16");
        builder.AddComponentParameter(378, "Color", Color.Primary);
        builder.AddComponentParameter(379, "Variant", Variant.Filled);
        builder.AddComponentParameter(380, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => hasPaymentIntent ? PayNowClick() : StartPaymentSetupAsync()));
        builder.CloseComponent();
        builder.CloseElement();

        // Built from the UI culture name captured at creation; both terms lines link to this same
        // page.
        string termsUrl = "https://www.cytavan.example/" + _langCode + "/gtc";
        builder.OpenComponent<MudItem>(382);
        builder.AddComponentParameter(383, "xs", 12);
        builder.AddComponentParameter(384, "Class", "mud-width-full d-flex justify-start checkout-terms");
        builder.AddAttribute(385, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanPlainText>(386);
            item.AddComponentParameter(387, "Typo", Typo.button);
            item.AddAttribute(388, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(389, _localizer["pricing_summary_terms_text_1"].Value);
                text.AddContent(390, " ");
                text.OpenElement(391, "u");
                text.OpenElement(393, "b");
                text.OpenElement(395, "a");
                text.AddAttribute(396, "href", termsUrl);
                text.AddAttribute(397, "target", "_blank");
                text.AddContent(399, _localizer["pricing_summary_terms_link_1"].Value);
                text.CloseElement();
                text.CloseElement();
                text.CloseElement();
                text.AddContent(400, " ");
                text.AddContent(401, _localizer["pricing_summary_terms_text_2"].Value);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudItem>(403);
        builder.AddComponentParameter(404, "xs", 12);
        builder.AddComponentParameter(405, "Class", "mud-width-full d-flex justify-start checkout-terms");
        builder.AddAttribute(406, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanPlainText>(407);
            item.AddComponentParameter(408, "Typo", Typo.button);
            item.AddAttribute(409, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(410, _localizer["pricing_summary_terms_text_3"].Value);
                text.AddContent(411, " ");
                text.OpenElement(412, "u");
                text.OpenElement(414, "b");
                text.OpenElement(416, "a");
                text.AddAttribute(417, "href", termsUrl);
                text.AddAttribute(418, "target", "_blank");
                text.AddContent(420, _localizer["pricing_summary_terms_link_2"].Value);
                text.CloseElement();
                text.CloseElement();
                text.CloseElement();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        if (_isBillingInfoSaved)
        {
            builder.OpenComponent<MudExpansionPanels>(421);
            builder.AddComponentParameter(422, "Elevation", 0);
            builder.AddComponentParameter(423, "Dense", true);
            builder.AddAttribute(424, "ChildContent", (RenderFragment)RenderVoucherPanel);
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(471);
            builder.AddComponentParameter(472, "Class", "billing-info-container__error-summary");
            // Shown only while billing is Saved, so messages set with other states do not appear
            // here.
            builder.AddAttribute(473, "ChildContent", (RenderFragment)(text => text.AddContent(474, _paymentErrorMessage)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Shows the amount to pay, followed by exactly one tax note: the rate-specific text when the
    /// tax rate is positive, otherwise the generic one.
    /// </summary>
    private void RenderTotal(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(328);
        builder.AddComponentParameter(329, "xs", 6);
        builder.AddComponentParameter(330, "Class", "mud-width-full");
        builder.AddAttribute(331, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanPlainText>(332);
            item.AddComponentParameter(333, "Class", "total-discount-text");
            item.AddComponentParameter(334, "Typo", Typo.h3);
            item.AddAttribute(335, "ChildContent", (RenderFragment)(text => text.AddContent(336, _localizer["shop_summary_total_text"].Value)));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudItem>(338);
        builder.AddComponentParameter(339, "xs", 6);
        builder.AddComponentParameter(340, "Class", "mud-width-full d-flex justify-end");
        builder.AddAttribute(341, "ChildContent", (RenderFragment)(item =>
        {
            if (_currency is null)
            {
                return;
            }

            item.OpenComponent<CytavanPlainText>(342);
            item.AddComponentParameter(343, "Typo", Typo.h3);
            item.AddAttribute(344, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(345, "b");
                text.AddContent(347, _currency.Symbol);
                text.AddContent(348, " ");
                // Uses the same "N" plus decimal places format as the monthly price.
                text.AddContent(349, _paymentDetails!.PurchasePricing?.PriceToPayDec.ToString($"N{_currency.DecimalPoints}"));
                text.CloseElement();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        // The early return ensures the generic tax note is not rendered as well.
        if (_paymentDetails!.PurchasePricing?.TaxRate > 0)
        {
            builder.OpenComponent<MudItem>(350);
            builder.AddComponentParameter(351, "xs", 12);
            builder.AddComponentParameter(352, "Class", "mud-width-full d-flex justify-end checkout-tax-line");
            builder.AddAttribute(353, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<CytavanPlainText>(354);
                item.AddComponentParameter(355, "Typo", Typo.button);
                item.AddAttribute(356, "ChildContent", (RenderFragment)(text => text.AddContent(357, _localizer["pricing_summary_taxes_eu_text", _paymentDetails.PurchasePricing.TaxRate].Value)));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudItem>(358);
        builder.AddComponentParameter(359, "xs", 12);
        builder.AddComponentParameter(360, "Class", "mud-width-full d-flex justify-end checkout-tax-line");
        builder.AddAttribute(361, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanPlainText>(362);
            item.AddComponentParameter(363, "Typo", Typo.button);
            item.AddAttribute(364, "ChildContent", (RenderFragment)(text => text.AddContent(365, _localizer["pricing_summary_taxes_text"].Value)));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The panel body renders only while expanded. With no accepted voucher, it offers an input
    /// bound to _updatePayment.VoucherCode and a redeem button. Typing there does not trigger a
    /// save; only pressing redeem does. With an accepted voucher, it shows the code read-only with
    /// a remove button. Both buttons share the voucher gate.
    /// </summary>
    private void RenderVoucherPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(425);
        builder.AddComponentParameter(426, "Class", "voucher-code-expansion-panel " + (!_voucherInputVisible ? "voucher-code-expansion-panel--collapsed" : null));
        builder.AddComponentParameter(427, "Style", "color: var(--pricing-voucher-redemption-text-color); background-color: transparent;");
        builder.AddComponentParameter(428, "Text", _localizer["shop_have_vip_code_text"].Value);
        builder.AddComponentParameter(429, "Icon", "expansion-panel-expand-icon");
        builder.AddComponentParameter(430, "Expanded", _voucherInputVisible);
        builder.AddComponentParameter(431, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => _voucherInputVisible = value));
        builder.AddAttribute(432, "ChildContent", (RenderFragment)(panel =>
        {
            if (!_voucherInputVisible)
            {
                return;
            }

            panel.OpenElement(433, "div");
            panel.AddAttribute(434, "style", "display: flex; flex-direction: row; width: 100%;");
            // Checks the server-accepted code in _paymentSetupDto, not the typed one, so the view
            // flips only after a successful redeem or removal.
            if (string.IsNullOrWhiteSpace(_paymentSetupDto.VoucherCode))
            {
                panel.OpenComponent<CytavanInput<string>>(436);
                panel.AddComponentParameter(437, "Placeholder", _localizer["my_account_voucher_redemption_placeholder"].Value);
                panel.AddComponentParameter(438, "Immediate", true);
                panel.AddComponentParameter(439, "Required", false);
                panel.AddComponentParameter(440, "FullWidth", true);
                panel.AddComponentParameter(441, "Style", "width: 100%;");
                panel.AddComponentParameter(442, "Class", "mr-4 mt-0 flex-grow-1");
                panel.AddComponentParameter(443, "Value", _updatePayment.VoucherCode);
                panel.AddComponentParameter(444, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _updatePayment.VoucherCode = value));
                panel.CloseComponent();
                panel.OpenComponent<CytavanButton>(446);
                panel.AddComponentParameter(447, "TextColor", "var(--tertiary-btn-color)");
                panel.AddComponentParameter(448, "Variant", Variant.Outlined);
                panel.AddComponentParameter(449, "Class", "mt-0");
                panel.AddComponentParameter(450, "Width", "fit-content");
                panel.AddComponentParameter(451, "FullWidth", false);
                panel.AddComponentParameter(452, "Text", _localizer["general_btn_redeem"].Value);
                panel.AddComponentParameter(453, "Disabled", _isVoucherActionDisabled);
                panel.AddComponentParameter(454, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyVoucherAsync));
                panel.CloseComponent();
            }
            else
            {
                panel.OpenComponent<CytavanInput<string>>(455);
                panel.AddComponentParameter(456, "Placeholder", _paymentSetupDto.VoucherCode);
                panel.AddComponentParameter(457, "FullWidth", true);
                panel.AddComponentParameter(458, "ReadOnly", true);
                panel.AddComponentParameter(459, "Style", "width: 100%;");
                panel.AddComponentParameter(460, "Class", "mr-4 mt-0 flex-grow-1");
                panel.CloseComponent();
                panel.OpenComponent<CytavanButton>(461);
                panel.AddComponentParameter(462, "TextColor", "var(--tertiary-btn-color)");
                panel.AddComponentParameter(463, "Variant", Variant.Outlined);
                panel.AddComponentParameter(464, "Class", "mt-0");
                panel.AddComponentParameter(465, "Width", "fit-content");
                panel.AddComponentParameter(466, "FullWidth", false);
                panel.AddComponentParameter(467, "Text", _localizer["general_btn_redeem_remove"].Value);
                panel.AddComponentParameter(468, "Disabled", _isVoucherActionDisabled);
                panel.AddComponentParameter(469, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearVoucherAsync));
                panel.CloseComponent();
            }
            panel.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
