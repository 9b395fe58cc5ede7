/*
 * Renders the premium tab of the account area by hand through a RenderTreeBuilder: the current
 * membership card, redeemable vouchers, two invoice tables and a subscription-cancel overlay. Data
 * is loaded once, after a current user is present, from one premium-overview call into private
 * fields that every build method reads. Small helpers open scoped divs and wrap text in plain-text
 * components inside regions, so each section can restart its sequence numbers from zero.
 * Cancelling goes through the overlay, whose callback calls the account service, records an
 * analytics event and reloads the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.MyAccount.Premium;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;
using Microsoft.JSInterop;
using Color = MudBlazor.Color;

namespace Cytavan.Client.Data.Components.MyAccount;

public class PremiumTab : MyAccountTabComponent
{
    /// <summary>
    /// Added as a valueless attribute to every div and bold element built here; the same attribute
    /// also appears inside the crown markup strings, so scoped styles match hand-built and
    /// raw-markup elements alike.
    /// </summary>
    private const string CssScope = "b-hgf0aa06gj";
    private const string CrownIconMarkup = "<div class=\"premium-crown-icon\" b-hgf0aa06gj></div>";
    private const string CrownIconWhiteMarkup = "<div class=\"premium-crown-icon white\" b-hgf0aa06gj></div>";
    private const string InvoiceTitleClass = "premium-container__text-gray premium-container__subtitle premium-container__paid-membership-title d-block mt-10";
    private const string MembershipColumnClass = "d-flex flex-column align-center justify-center current-membership-text-desktop current-membership-default";

    /// <summary>
    /// Gates InitializeDataAsync so the overview is fetched at most once per instance, unless
    /// CancelSubscriptionAsync clears it.
    /// </summary>
    private bool _isInitialized;
    private List<InvoiceDto> _invoices = [];
    private List<InvoiceDto> _microtransactionInvoices = [];
    private ActiveMembershipDto? _activeMembership;
    private List<VoucherDto>? _voucherDtos = null;

    /// <summary>
    /// Replaced by the rendered overlay through the reference capture in BuildRenderTree; the
    /// cancel button binds OpenAsync on whatever instance this field holds when the membership card
    /// renders.
    /// </summary>
    private CancelSubscriptionOverlay _cancelSubscriptionOverlay = new();

    [Inject]
    public required NavigationManager Navigation { get; set; }

    [Inject]
    public required IStringLocalizer<PremiumTab> _localizer { get; init; }
    [Inject]
    public required CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }
    [Inject]
    public required IJSRuntime _jsRuntime { get; init; }

    [Inject]
    public required DatePresentationHelper _dateHelper { get; init; }

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    /// <summary>
    /// Resolved from the scoped services in OnInitializedAsync, so it must not be used before
    /// initialization has run.
    /// </summary>
    private IAccountClientService _accountService = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();
        // Runs here and again on every parameter update, because the cascaded CurrentUser may
        // arrive only after the first initialization; the flag keeps the second call from
        // refetching.
        await InitializeDataAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await InitializeDataAsync();
    }

    private async Task CancelSubscriptionAsync()
    {
        await _accountService.CancelSubscriptionAsync();
        await MatomoProviderJs.TrackEvent(
            _jsRuntime,
            MatomoEventConstants.EventCategoryMyAccount,
            MatomoEventConstants.EventActionCancelSubscription);
        // Cleared so that, if this instance renders again, the next InitializeDataAsync call
        // refetches instead of showing pre-cancel data.
        _isInitialized = false;
        // Reloads the current address with forceLoad, so the whole page and the membership card
        // are rebuilt from fresh server data.
        Navigation.NavigateTo(Navigation.Uri, forceLoad: true);
    }

    private async Task InitializeDataAsync()
    {
        // Does nothing while no user is cascaded; once one is, the flag is set before the first
        // await, so a parameter update arriving while the fetches are pending does not start a
        // second load.
        if (CurrentUser != null && _isInitialized == false)
        {
            _isInitialized = true;
            await _authenticationStateProvider.UpdateCurrentUser();

            var premiumOverview = await _accountService.GetPremiumOverviewAsync();
            // A null overview leaves both invoice lists empty, the membership null and the
            // vouchers null, which renders the no-membership card and the empty-table messages.
            _invoices = premiumOverview?.Invoices ?? [];
            _microtransactionInvoices = premiumOverview?.MicrotransactionInvoices ?? [];
            _activeMembership = premiumOverview?.ActiveMembership;
            _voucherDtos = premiumOverview?.Vouchers;
        }
    }

    private async Task DownloadInvoiceAsync(InvoiceDto invoice)
    {
        // Invoices whose document is not ready are ignored, so clicking their icon does nothing.
        if (!invoice.InvoiceDownloadReady) return;

        try
        {
            // Any exception from the download is caught and discarded, so the click callback
            // always completes without error.
            await _accountService.DownloadInvoiceAsync(invoice.InvoiceReference);
        }
        catch
        {
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // OpenDiv consumes sequences 0 to 2, which is why the next number is 3; the same step of
        // three holds wherever OpenDiv is followed by another call.
        OpenDiv(builder, 0, "premium-container");
        AddPlainText(builder, 3, Typo.h3, "premium-container__text-gray premium-container__subtitle d-block", Localized("premium_current_membership_header"));

        builder.OpenComponent<MudPaper>(4);
        builder.AddComponentParameter(5, "Elevation", 0);
        builder.AddComponentParameter(6, "Class", "premium-container__current-premium-membership pl-5 pr-9 py-4");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildCurrentMembership);
        builder.CloseComponent();

        // The voucher header appears only if at least one voucher has a non-blank code and an end
        // date; the loop below applies the same test, so BuildVoucher can rely on EndDate having a
        // value.
        if (_voucherDtos != null && _voucherDtos.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue))
        {
            AddPlainText(builder, 8, Typo.h3, "premium-container__text-gray premium-container__subtitle d-block mt-10", Localized("premium_tab_voucher_section_header"));

            foreach (var voucherDto in _voucherDtos)
            {
                if (string.IsNullOrWhiteSpace(voucherDto.Code) || !voucherDto.EndDate.HasValue)
                {
                    continue;
                }

                builder.OpenComponent<MudPaper>(9);
                builder.AddComponentParameter(10, "Elevation", 0);
                builder.AddComponentParameter(11, "Class", "premium-container__voucher pl-5 pr-9 py-4");
                // The foreach variable is fresh on each iteration, so each lambda renders its own
                // voucher rather than the last one.
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => BuildVoucher(content, voucherDto)));
                builder.CloseComponent();
            }
        }

        // Both tables are built by one method, each wrapped in a region at its own sequence; the
        // add-on table passes no header typo and no timeframe key, so its header cells take the
        // component's default typo and its timeframe cell is left empty.
        BuildInvoiceSection(builder, 13, Typo.h4, "premium_paid_membership_header", Typo.inherit, "premium_timeframe_lbl", _invoices, "premium_no_memberships_text");
        BuildInvoiceSection(builder, 14, Typo.h4, "premium_paid_add_on_header", null, null, _microtransactionInvoices, "premium_no_add_on_text");
        // Closes the outer container; the overlay below is rendered as its sibling, outside the
        // container.
        builder.CloseElement();

        if (_invoices != null)
        {
            builder.OpenComponent<CancelSubscriptionOverlay>(15);
            builder.AddComponentParameter(16, "Username", CurrentUser?.Username);
            builder.AddComponentParameter(17, "OnCancelSubscriptionButtonClicked", EventCallback.Factory.Create(this, CancelSubscriptionAsync));
            // With no active membership the overlay receives the current UTC time as its end date.
            builder.AddComponentParameter(18, "SubscriptionEndDate", _activeMembership?.Date ?? DateTime.UtcNow);
            // Stores the live overlay instance so the cancel button in BuildCurrentMembership can
            // open it.
            builder.AddComponentReferenceCapture(19, value => _cancelSubscriptionOverlay = (CancelSubscriptionOverlay)value);
            builder.CloseComponent();
        }
    }

    private void BuildCurrentMembership(RenderTreeBuilder builder)
    {
        // No membership: renders an upsell card with a button linking to /pricing and returns
        // early, so none of the membership details below are built.
        if (_activeMembership == null)
        {
            OpenDiv(builder, 0, "premium-container__current-premium-membership__no-membership");
            OpenDiv(builder, 3, "d-flex flex-row align-center");
            builder.AddMarkupContent(6, CrownIconWhiteMarkup);
            OpenDiv(builder, 7, "d-flex flex-column");
            AddPlainText(builder, 10, Typo.h3, null, Bold(_localizer["cytavan_premium"].Value));
            AddPlainText(builder, 11, null, "premium-container__no-membership-text", Localized("premium_current_membership_inactive_text"));
            builder.CloseElement();
            builder.CloseElement();

            OpenDiv(builder, 12, "d-flex flex-column justify-center");
            builder.OpenComponent<CytavanButton>(15);
            builder.AddComponentParameter(16, "Text", _localizer["premium_btn"].Value);
            builder.AddComponentParameter(17, "TextColor", "var(--premium-btn-color)");
            builder.AddComponentParameter(18, "Padding", "0 40px");
            builder.AddComponentParameter(19, "IconClass", "crown-icon");
            builder.AddComponentParameter(20, "IsClient", true);
            builder.AddComponentParameter(21, "Variant", Variant.Filled);
            builder.AddComponentParameter(22, "Color", Color.Secondary);
            builder.AddComponentParameter(23, "Class", "premium-container__current-membership-btn get-premium-btn");
            builder.AddComponentParameter(24, "Href", "/pricing");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // The active-membership branch uses sequences from 30 upward, distinct from the
        // no-membership branch, so switching between the two replaces the frames rather than
        // trying to match them.
        OpenDiv(builder, 30, "d-flex flex-row align-center current-membership-default");
        builder.AddMarkupContent(33, CrownIconMarkup);
        AddPlainText(builder, 34, Typo.h3, "premium-container__month-subscription-text", Bold(_activeMembership.Name));
        builder.CloseElement();

        OpenDiv(builder, 35, MembershipColumnClass);
        // A cancelled membership labels the date as its end date; an active one labels it as the
        // renewal date.
        if (_activeMembership.IsCancelled)
        {
            AddPlainText(builder, 38, null, "premium-container__text-gray", Localized("premium_management_headertext_enddate"));
        }
        else
        {
            AddPlainText(builder, 39, null, "premium-container__text-gray", Localized("premium_renewal_date_lbl"));
        }

        // A disputed membership shows the paused text in error styling in place of the date.
        if (_activeMembership.IsDisputed)
        {
            AddPlainText(builder, 40, Typo.inherit, "d-block mt-2 premium-container__text-error", Localized("premium_management_purchase_state_paused"));
        }
        else
        {
            AddPlainText(builder, 41, Typo.inherit, "d-block mt-2", Text(_activeMembership.Date.ToShortDateString()));
        }
        builder.CloseElement();

        OpenDiv(builder, 42, MembershipColumnClass);
        // The price column stays empty for cancelled or disputed memberships and when no price is
        // known; its div is still emitted to keep the layout.
        if (!_activeMembership.IsCancelled && !_activeMembership.IsDisputed && _activeMembership.Price.HasValue)
        {
            var decimals = _activeMembership.CurrencyDecimals;
            // Price is held in minor units and scaled by ten to the power of CurrencyDecimals,
            // then formatted with that many decimals; for example 123456 with 2 decimals becomes
            // 1234.56, shown as "1,234.56" under an English culture.
            var priceString = (_activeMembership.Price.Value / (decimal)Math.Pow(10, decimals)).ToString($"N{decimals}");
            // One month picks the singular key, two to four the middle key, five or more the
            // plural key; any value below 5, zero included, falls into the middle key. Three
            // months gives "/ 3 " followed by the middle key's text.
            var monthsKey = _activeMembership.NumberOfMonths == 1
                ? "pricing_months_one"
                : _activeMembership.NumberOfMonths < 5 ? "pricing_months_between_one_and_five" : "pricing_months_five_and_over";
            var perMonthText = $"/ {_activeMembership.NumberOfMonths} {_localizer[monthsKey]}";
            var currencySymbol = _activeMembership.CurrencySymbol;

            AddPlainText(builder, 45, null, "premium-container__text-gray", Localized("premium_payment_amount_lbl"));
            // Symbol, price and period are appended as separate text frames joined by spaces, for
            // example "€ 9.99 / 3 …".
            AddPlainText(builder, 46, Typo.inherit, "d-block mt-2", content =>
            {
                content.AddContent(0, currencySymbol);
                content.AddContent(1, " ");
                content.AddContent(2, priceString);
                content.AddContent(3, " ");
                content.AddContent(4, perMonthText);
            });
        }
        builder.CloseElement();

        // Cancelled but undisputed memberships get a resubscribe link, to the plan's summary page
        // when its id is known and otherwise to /pricing; active ones get the cancel button;
        // disputed ones get no button at all.
        if (_activeMembership.IsCancelled && !_activeMembership.IsDisputed)
        {
            var resubscribeHref = _activeMembership.MembershipId.HasValue
                ? $"/pricing/summary/{_activeMembership.MembershipId}"
                : "/pricing";

            builder.OpenComponent<CytavanButton>(47);
            builder.AddComponentParameter(48, "Text", _localizer["resubscribe_btn"].Value);
            builder.AddComponentParameter(49, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(50, "Color", Color.Primary);
            builder.AddComponentParameter(51, "Variant", Variant.Filled);
            builder.AddComponentParameter(52, "Class", "premium-container__current-membership-btn current-membership-default");
            builder.AddComponentParameter(53, "Href", resubscribeHref);
            builder.CloseComponent();
        }
        else if (!_activeMembership.IsDisputed)
        {
            builder.OpenComponent<CytavanButton>(54);
            builder.AddComponentParameter(55, "Text", _localizer["cancel_sub_btn"].Value);
            builder.AddComponentParameter(56, "TextColor", "var(--tertiary-btn-color)");
            builder.AddComponentParameter(57, "Variant", Variant.Outlined);
            // The handler is bound to the overlay instance held in the field at render time and
            // opens it on click.
            builder.AddComponentParameter(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _cancelSubscriptionOverlay.OpenAsync));
            builder.AddComponentParameter(59, "Class", "premium-container__current-membership-btn current-membership-default");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Callers pass only vouchers with a non-blank code and an end date, which the null-forgiving
    /// EndDate access below relies on.
    /// </summary>
    private void BuildVoucher(RenderTreeBuilder builder, VoucherDto voucherDto)
    {
        OpenDiv(builder, 0, "premium-container__voucher__runtime");
        OpenDiv(builder, 3, "d-flex flex-row align-center");
        builder.AddMarkupContent(6, CrownIconWhiteMarkup);
        OpenDiv(builder, 7, "d-flex flex-column");
        AddPlainText(builder, 10, Typo.h3, null, Bold(_localizer["premium_tab_voucher_runtime_header"].Value));
        // The localized text is a format string filled with the readable runtime, the end date and
        // the voucher code, in that order.
        AddPlainText(builder, 11, null, "premium-container__no-membership-text", Text(_localizer[
            "premium_tab_voucher_runtime_text",
            _dateHelper.RuntimeToString(voucherDto.RuntimeInHours),
            voucherDto.EndDate!.Value.ToShortDateString(),
            voucherDto.Code].Value));
        builder.CloseElement();
        builder.CloseElement();

        OpenDiv(builder, 12, "d-flex flex-column justify-center");
        builder.OpenComponent<CytavanButton>(15);
        builder.AddComponentParameter(16, "Text", _localizer["general_btn_redeem"].Value);
        builder.AddComponentParameter(17, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(18, "Variant", Variant.Filled);
        builder.AddComponentParameter(19, "Color", Color.Primary);
        // The voucher code is appended to the query string as it stands, without encoding.
        builder.AddComponentParameter(20, "Href", "/settings?tab=voucher-redemption&voucher=" + voucherDto.Code);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildInvoiceSection(RenderTreeBuilder builder, int sequence, Typo titleTypo, string titleKey, Typo? headerTypo, string? timeframeKey, List<InvoiceDto>? invoices, string emptyKey)
    {
        // The region lets this method number its content from zero while being called twice at
        // different outer sequences.
        builder.OpenRegion(sequence);
        AddPlainText(builder, 0, titleTypo, InvoiceTitleClass, Localized(titleKey));

        OpenDiv(builder, 1, "premium-container__paid-membership-grid-header paid-membership-desktop");
        AddPlainText(builder, 4, headerTypo, "premium-container__paid-membership-grid-header__date", Localized("premium_date_lbl"));
        AddPlainText(builder, 5, headerTypo, "premium-container__paid-membership-grid-header__description", Localized("premium_description_lbl"));
        // When no timeframe key is given, the timeframe cell is rendered with no child content so
        // the header columns still line up.
        AddPlainText(builder, 6, headerTypo, "premium-container__paid-membership-grid-header__timeframe", timeframeKey == null ? null : Localized(timeframeKey));
        AddPlainText(builder, 7, headerTypo, "premium-container__paid-membership-grid-header__price", Localized("premium_price_lbl"));
        AddPlainText(builder, 8, headerTypo, "premium-container__paid-membership-grid-header__invoice-reference", Localized("premium_management_headertext_invoice"));
        builder.CloseElement();

        // A null or empty list renders the localized empty message instead of rows.
        if (invoices != null && invoices.Count > 0)
        {
            foreach (var invoice in invoices)
            {
                // Every row shares sequence 9 inside the loop; rows are matched by position when
                // the list changes, since no key is set.
                builder.OpenComponent<InvoiceDesktopItem>(9);
                builder.AddComponentParameter(10, "Invoice", invoice);
                builder.AddComponentParameter(11, "OnDocumentIconClicked", EventCallback.Factory.Create<InvoiceDto>(this, DownloadInvoiceAsync));
                builder.CloseComponent();
            }
        }
        else
        {
            OpenDiv(builder, 12, "premium-container__no-paid-membership-container");
            AddPlainText(builder, 15, null, "premium-container__no-paid-membership-container__text", Localized(emptyKey));
            builder.CloseElement();
        }
        builder.CloseRegion();
    }

    /// <summary>
    /// Leaves the div open, so the caller must close it with CloseElement; it uses the given
    /// sequence and the next two.
    /// </summary>
    private static void OpenDiv(RenderTreeBuilder builder, int sequence, string cssClass)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    /// <summary>
    /// The region isolates the fixed inner sequences 0 to 3, so callers spend only one sequence
    /// number per call. Typo, Class and content are passed only when present, leaving the
    /// component's own defaults otherwise.
    /// </summary>
    private static void AddPlainText(RenderTreeBuilder builder, int sequence, Typo? typo, string? cssClass, RenderFragment? content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<CytavanPlainText>(0);
        if (typo.HasValue)
        {
            builder.AddComponentParameter(1, "Typo", typo.Value);
        }
        if (cssClass != null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        if (content != null)
        {
            builder.AddAttribute(3, "ChildContent", content);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The key is looked up when the fragment renders, not when it is created.
    /// </summary>
    private RenderFragment Localized(string key) => content => content.AddContent(0, _localizer[key].Value);

    private static RenderFragment Text(string? text) => content => content.AddContent(0, text);

    /// <summary>
    /// Wraps the text in a b element carrying the same scope attribute, so the scoped styles also
    /// apply to it.
    /// </summary>
    private static RenderFragment Bold(string? text) => content =>
    {
        content.OpenElement(0, "b");
        content.AddAttribute(1, CssScope);
        content.AddContent(2, text);
        content.CloseElement();
    };
}
