/*
 * Builds a Blazor settings tab by hand with RenderTreeBuilder. The tab shows the user's current
 * premium membership, any vouchers that have a code and an end date, paid membership invoices,
 * add-on invoices and a cancel-subscription overlay. OnInitializedAsync subscribes to the
 * authentication provider's user-updated event and resolves the account service, then
 * InitializeDataAsync loads data once a CurrentUser has cascaded in. UpdateData fetches the
 * premium overview, copies it into the fields that BuildRenderTree reads, and asks for a
 * re-render. Later user updates and a confirmed cancellation call UpdateData again, and Dispose
 * removes the event handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;
using Cytavan.Client.Data.Components.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Cytavan.Client.Services.Interfaces;

namespace Cytavan.Client.Data.Components.Settings.Profile
{
    public class PremiumTab : SettingsTabComponent
    {
		[Microsoft.AspNetCore.Components.Inject]
		public NavigationManager Navigation { get; set; } = default!;

		[Inject]
        private IStringLocalizer<PremiumTab> _localizer { get; init; }

        [Inject]
        private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }
        
        [Inject]
        private IJSRuntime _jsRuntime { get; init; }

        [Inject] 
        private DatePresentationHelper _dateHelper { get; init; } = default!;
        
        [CascadingParameter(Name = "CurrentUser")]
        public UserDto? CurrentUser { get; set; }

        /// <summary>
        /// Starts empty so the invoice sections can render before the overview arrives. UpdateData
        /// replaces it with an empty list whenever the overview or its list is null.
        /// </summary>
        private List<InvoiceDto> _invoices = new List<InvoiceDto>();
        private List<InvoiceDto> _microtransactionInvoices = new List<InvoiceDto>();
        /// <summary>
        /// Resolved from ScopedServices in OnInitializedAsync rather than injected. Every data call
        /// below relies on that assignment having run first.
        /// </summary>
        private IAccountClientService _accountService { get; set; }
        
        /// <summary>
        /// Null means there is no active membership, and BuildMembershipContent then shows the "get
        /// premium" card instead of the membership details.
        /// </summary>
        private ActiveMembershipDto? _activeMembership;
        /// <summary>
        /// Null when the overview has no vouchers, in which case BuildVoucherSection renders
        /// nothing.
        /// </summary>
        private List<VoucherDto>? _vouchers;
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree. The cancel button's click
        /// handler opens this overlay.
        /// </summary>
        private CancelSubscriptionOverlay? _cancelSubscriptionOverlay;
        /// <summary>
        /// Makes the initial load happen once per component instance, even though
        /// OnParametersSetAsync runs on every parameter change.
        /// </summary>
        private bool _isInitialized;

        protected override async Task OnInitializedAsync()
        {
			await base.OnInitializedAsync();

            // Reloads the tab whenever the provider reports a changed user. Dispose removes this
            // handler so the provider stops calling into the component.
            _authenticationStateProvider.OnUserUpdated += AuthenticationStateProviderOnOnUserUpdated;
            // Must be assigned before InitializeDataAsync, because UpdateData calls this service.
            _accountService = ScopedServices.GetRequiredService<IAccountClientService>();
            await InitializeDataAsync();
        }

        /// <summary>
        /// Declared async void to match the event's delegate shape, so the code raising the event
        /// does not wait for the refresh. The passed user is ignored, and all data is fetched again
        /// from the account service.
        /// </summary>
        private async void AuthenticationStateProviderOnOnUserUpdated(object? source, UserDto user)
        {
            await UpdateData();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Covers the case where CurrentUser cascades in after initialization. The guard inside
            // InitializeDataAsync turns every later call into a no-op.
            await InitializeDataAsync();
        }

        private async Task HandleCancelSubscriptionAsync()
        {
            // Cancels first, then records the analytics event, then reloads so the membership card
            // switches to its cancelled state. If the cancel call throws, tracking and the reload
            // do not happen.
            await _accountService.CancelSubscriptionAsync();
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount, MatomoEventConstants.EventActionCancelSubscription);
            await UpdateData();
        }

        private async Task InitializeDataAsync()
        {
            // Without a user nothing is loaded yet, and the next parameter set tries again.
            if (CurrentUser == null || _isInitialized)
            {
                return;
            }
           
            // Set before the awaits so that a parameter set arriving while this load is in
            // progress does not start a second load.
            _isInitialized = true;
            // Refreshes the current user before the premium overview is fetched.
            await _authenticationStateProvider.UpdateCurrentUser();
            await UpdateData();
        }

        private async Task UpdateData()
        {
            // A null overview leaves both invoice lists empty and both the membership and the
            // vouchers null.
            var overview = await _accountService.GetPremiumOverviewAsync();
            _invoices = overview?.Invoices ?? new List<InvoiceDto>();
            _microtransactionInvoices = overview?.MicrotransactionInvoices ?? new List<InvoiceDto>();
            _activeMembership = overview?.ActiveMembership;
            _vouchers = overview?.Vouchers;

            // Routed through InvokeAsync because UpdateData is also reached from the event
            // handler, which may run outside the renderer's synchronization context.
            await InvokeAsync(StateHasChanged);
        }

        private async Task DownloadInvoiceAsync(InvoiceDto invoice)
        {
            // Clicks on invoices whose document is not ready are ignored.
            if (!invoice.InvoiceDownloadReady)
            {
                return;
            }

            // Any exception from the download is caught and discarded, so a failed download leaves
            // the page unchanged.
            try
            {
                await _accountService.DownloadInvoiceAsync(invoice.InvoiceReference);
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes before the base disposal runs, matching the subscription in
            // OnInitializedAsync.
            _authenticationStateProvider.OnUserUpdated -= AuthenticationStateProviderOnOnUserUpdated;
            base.Dispose(disposing);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals. Each helper below opens its own region, so its
            // inner numbering can restart at 0 without clashing with these.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "premium-container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "premium-container-wrapper-scrollable");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "premium-container-wrapper-id");
            builder.AddAttribute(6, "class", "premium-container-wrapper");

            BuildCurrentMembershipSection(builder, 7);
            BuildVoucherSection(builder, 8);
            // The membership section gets an h3 header, inherited column typography and a
            // timeframe column header.
            BuildInvoiceSection(builder, 9, "premium_paid_membership_header", Typo.h3, Typo.inherit, "premium_timeframe_lbl", _invoices, "premium_no_memberships_text");
            // The add-on section gets an h4 header, no column typography and an empty timeframe
            // header cell.
            BuildInvoiceSection(builder, 10, "premium_paid_add_on_header", Typo.h4, null, null, _microtransactionInvoices, "premium_no_add_on_text");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (_invoices != null)
            {
                // Rendered outside the scroll wrapper, after the sections.
                builder.OpenComponent<CancelSubscriptionOverlay>(11);
                builder.AddComponentParameter(12, "Username", CurrentUser?.Username);
                builder.AddComponentParameter(13, "OnCancelSubscriptionButtonClicked", EventCallback.Factory.Create(this, HandleCancelSubscriptionAsync));
                // Falls back to the current UTC time when there is no active membership.
                builder.AddComponentParameter(14, "SubscriptionEndDate", _activeMembership?.Date ?? DateTime.UtcNow);
                // Stores the overlay instance so the cancel button built in BuildMembershipContent
                // can open it.
                builder.AddComponentReferenceCapture(15, value => _cancelSubscriptionOverlay = (CancelSubscriptionOverlay)value);
                builder.CloseComponent();
            }
        }

        private void BuildCurrentMembershipSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "premium-container__section premium-container__section--current-membership");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "premium-container__section-header");
            AddPlainText(builder, 4, "premium-container__section-title premium-container__text-gray", Typo.h3, Text(_localizer["premium_current_membership_header"]));
            builder.CloseElement();
            builder.OpenComponent<MudPaper>(5);
            builder.AddComponentParameter(6, "Elevation", 0);
            builder.AddComponentParameter(7, "Class", "premium-container__current-premium-membership");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMembershipContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one of three states: no membership (a promo with a link to /pricing), a
        /// cancelled membership (end date and resubscribe button), or a running one (renewal date,
        /// price and cancel button). A dispute changes the date and price rows and removes the
        /// button.
        /// </summary>
        private void BuildMembershipContent(RenderTreeBuilder builder)
        {
            if (_activeMembership == null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "premium-container__current-premium-membership__no-membership");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "d-flex flex-row align-center");
                builder.AddMarkupContent(4, "<div class=\"premium-crown-icon white\"></div>");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "d-flex flex-column");
                AddPlainText(builder, 7, null, null, Bold(_localizer["cytavan_premium"]));
                AddPlainText(builder, 8, "premium-container__no-membership-text", null, Text(_localizer["premium_current_membership_inactive_text"]));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex flex-column justify-center");
                builder.OpenComponent<CytavanButton>(11);
                builder.AddComponentParameter(12, "Text", (string)_localizer["premium_btn"]);
                builder.AddComponentParameter(13, "TextColor", "var(--premium-btn-color)");
                builder.AddComponentParameter(14, "Padding", "0 40px");
                builder.AddComponentParameter(15, "IconClass", "crown-icon");
                builder.AddComponentParameter(16, "IsClient", true);
                builder.AddComponentParameter(17, "Variant", Variant.Filled);
                builder.AddComponentParameter(18, "Color", Color.Secondary);
                builder.AddComponentParameter(19, "Class", "premium-container__current-membership-btn get-premium-btn");
                builder.AddComponentParameter(20, "Href", "/pricing");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            // Local copy used for the checks and values below.
            var membership = _activeMembership;

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex flex-row align-center current-membership-default");
            builder.AddMarkupContent(32, "<div class=\"premium-crown-icon\"></div>");
            AddPlainText(builder, 33, "premium-container__month-subscription-text", Typo.h3, Bold(membership.Name));
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "d-flex flex-column align-center justify-center current-membership-text-desktop current-membership-default");
            // A cancelled membership labels its date as the end date, while a running one labels
            // it as the renewal date.
            if (membership.IsCancelled)
            {
                AddPlainText(builder, 36, "premium-container__text-gray", null, Text(_localizer["premium_management_headertext_enddate"]));
            }
            else
            {
                AddPlainText(builder, 37, "premium-container__text-gray", null, Text(_localizer["premium_renewal_date_lbl"]));
            }

            // For a disputed membership, the paused text replaces the date.
            if (membership.IsDisputed)
            {
                AddPlainText(builder, 38, "d-block mt-2 premium-container__text-error", Typo.inherit, Text(_localizer["premium_management_purchase_state_paused"]));
            }
            else
            {
                AddPlainText(builder, 39, "d-block mt-2", Typo.inherit, RenderMembershipDate);
            }
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "d-flex flex-column align-center justify-center current-membership-text-desktop current-membership-default");
            // The price row appears only for a running, undisputed membership that has a price.
            // Otherwise this div stays empty.
            if (!membership.IsCancelled && !membership.IsDisputed && membership.Price.HasValue)
            {
                // Price is divided by 10^CurrencyDecimals and formatted with that many decimals.
                // For example, Price 1299 with CurrencyDecimals 2 gives 1299 / 100 = 12.99,
                // formatted as "N2" in the current culture.
                string priceString = ((decimal)membership.Price.Value / (decimal)Math.Pow(10d, membership.CurrencyDecimals)).ToString($"N{membership.CurrencyDecimals}");
                // 1 month uses the "one" key, values below 5 (including 0 or negatives) use
                // "between_one_and_five", and 5 or more use "five_and_over". For example, 3 months
                // gives "/ 3 " followed by the localized text.
                string monthsKey = membership.NumberOfMonths == 1
                    ? "pricing_months_one"
                    : membership.NumberOfMonths < 5
                        ? "pricing_months_between_one_and_five"
                        : "pricing_months_five_and_over";
                string perMonthText = $"/ {membership.NumberOfMonths} {_localizer[monthsKey]}";

                AddPlainText(builder, 42, "premium-container__text-gray", null, Text(_localizer["premium_payment_amount_lbl"]));
                AddPlainText(builder, 43, "d-block mt-2", Typo.inherit, content =>
                {
                    // Output reads as symbol, price and period, for example "€ 12.99 / 3 months"
                    // once the period is localized.
                    content.AddContent(0, _activeMembership?.CurrencySymbol);
                    content.AddContent(1, " ");
                    content.AddContent(2, priceString);
                    content.AddContent(3, " ");
                    content.AddContent(4, perMonthText);
                });
            }
            builder.CloseElement();

            // Cancelled and undisputed shows resubscribe, running and undisputed shows cancel, and
            // disputed shows no button.
            if (membership.IsCancelled && !membership.IsDisputed)
            {
                // Links straight to the membership's summary when an id exists, for example
                // MembershipId 7 gives "/pricing/summary/7". Otherwise it links to the general
                // pricing page.
                string resubscribeUrl = membership.MembershipId.HasValue ? $"/pricing/summary/{membership.MembershipId}" : "/pricing";

                builder.OpenComponent<CytavanButton>(44);
                builder.AddComponentParameter(45, "Text", (string)_localizer["resubscribe_btn"]);
                builder.AddComponentParameter(46, "TextColor", "var(--primary-btn-color)");
                builder.AddComponentParameter(47, "Color", Color.Primary);
                builder.AddComponentParameter(48, "Variant", Variant.Filled);
                builder.AddComponentParameter(49, "Class", "premium-container__current-membership-btn current-membership-default");
                builder.AddComponentParameter(50, "Href", resubscribeUrl);
                builder.CloseComponent();
            }
            else if (!membership.IsDisputed)
            {
                builder.OpenComponent<CytavanButton>(51);
                builder.AddComponentParameter(52, "Text", (string)_localizer["cancel_sub_btn"]);
                builder.AddComponentParameter(53, "TextColor", "var(--tertiary-btn-color)");
                builder.AddComponentParameter(54, "Variant", Variant.Outlined);
                // The click opens the overlay captured in BuildRenderTree. The actual cancellation
                // happens through the overlay's confirm callback, HandleCancelSubscriptionAsync.
                builder.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _cancelSubscriptionOverlay.OpenAsync));
                builder.AddComponentParameter(56, "Class", "premium-container__current-membership-btn current-membership-default");
                builder.CloseComponent();
            }
        }

        private void RenderMembershipDate(RenderTreeBuilder builder)
        {
            // Formats the date with the current culture's short date pattern.
            builder.AddContent(0, _activeMembership?.Date.ToShortDateString());
        }

        private void BuildVoucherSection(RenderTreeBuilder builder, int sequence)
        {
            // The whole section is skipped unless at least one voucher has a non-blank code and an
            // end date. The loop below applies the same filter to each voucher.
            if (_vouchers == null || !_vouchers.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue))
            {
                return;
            }

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "premium-container__section");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "premium-container__section-header");
            AddPlainText(builder, 4, "premium-container__text-gray premium-container__subtitle d-block", Typo.h3, Text(_localizer["premium_tab_voucher_section_header"]));
            builder.CloseElement();

            foreach (var voucher in _vouchers)
            {
                if (string.IsNullOrWhiteSpace(voucher.Code) || !voucher.EndDate.HasValue)
                {
                    continue;
                }

                // Every voucher reuses sequences 5 to 8, which is how repeated content in a loop
                // is emitted.
                builder.OpenComponent<MudPaper>(5);
                builder.AddComponentParameter(6, "Elevation", 0);
                builder.AddComponentParameter(7, "Class", "premium-container__voucher");
                // Captures the loop variable, which foreach scopes per iteration, so each paper
                // renders its own voucher.
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => BuildVoucher(content, voucher)));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildVoucher(RenderTreeBuilder builder, VoucherDto voucher)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "premium-container__voucher__runtime");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-row align-center");
            builder.AddMarkupContent(4, "<div class=\"premium-crown-icon white\"></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex flex-column");
            AddPlainText(builder, 7, null, null, Bold(_localizer["premium_tab_voucher_runtime_header"]));
            // The localized text receives the formatted runtime, the end date and the code as its
            // three format arguments. EndDate.Value is only reached because the loop skips
            // vouchers without an end date.
            AddPlainText(builder, 8, "premium-container__no-membership-text", null, Text(_localizer["premium_tab_voucher_runtime_text", _dateHelper.RuntimeToString(voucher.RuntimeInHours), voucher.EndDate.Value.ToShortDateString(), voucher.Code]));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex flex-column justify-center");
            builder.OpenComponent<CytavanButton>(11);
            builder.AddComponentParameter(12, "Text", (string)_localizer["general_btn_redeem"]);
            builder.AddComponentParameter(13, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(14, "Variant", Variant.Filled);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "Class", "redeem-btn");
            // The redeem link carries the voucher code into the voucher-redemption settings page.
            builder.AddComponentParameter(17, "Href", ClientConstants.GetProfileSettingsUrl("voucher-redemption", voucher.Code));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a titled section with a five-column header row, followed by either one
        /// InvoiceDesktopItem per invoice or the empty-state text chosen by emptyKey.
        /// </summary>
        private void BuildInvoiceSection(RenderTreeBuilder builder, int sequence, string headerKey, Typo headerTypo, Typo? columnTypo, string? timeframeKey, List<InvoiceDto>? invoices, string emptyKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "premium-container__section");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "premium-container__section-header");
            AddPlainText(builder, 4, "premium-container__section-title premium-container__text-gray", headerTypo, Text(_localizer[headerKey]));
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "premium-container__paid-membership-grid-header paid-membership-desktop");
            AddPlainText(builder, 7, "premium-container__paid-membership-grid-header__date", columnTypo, Text(_localizer["premium_date_lbl"]));
            AddPlainText(builder, 8, "premium-container__paid-membership-grid-header__description", columnTypo, Text(_localizer["premium_description_lbl"]));
            // A null timeframeKey still renders an empty plain-text cell, which keeps the header's
            // column count the same in both sections.
            AddPlainText(builder, 9, "premium-container__paid-membership-grid-header__timeframe", columnTypo, timeframeKey == null ? null : Text(_localizer[timeframeKey]));
            AddPlainText(builder, 10, "premium-container__paid-membership-grid-header__price", columnTypo, Text(_localizer["premium_price_lbl"]));
            AddPlainText(builder, 11, "premium-container__paid-membership-grid-header__invoice-reference", columnTypo, Text(_localizer["premium_management_headertext_invoice"]));
            builder.CloseElement();

            // A null or empty list falls through to the empty-state message.
            if (invoices != null && invoices.Count > 0)
            {
                foreach (var invoice in invoices)
                {
                    builder.OpenComponent<InvoiceDesktopItem>(12);
                    builder.AddComponentParameter(13, "Invoice", invoice);
                    // Each row's document icon calls DownloadInvoiceAsync with that row's invoice.
                    builder.AddComponentParameter(14, "OnDocumentIconClicked", EventCallback.Factory.Create<InvoiceDto>(this, DownloadInvoiceAsync));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "premium-container__no-paid-membership-container");
                AddPlainText(builder, 17, "premium-container__no-paid-membership-container__text", null, Text(_localizer[emptyKey]));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one CytavanPlainText in a region under the caller's sequence. Only the parameters
        /// that are non-null are passed, so the component keeps its own defaults for the others.
        /// </summary>
        private static void AddPlainText(RenderTreeBuilder builder, int sequence, string? cssClass, Typo? typo, RenderFragment? childContent)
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
            if (childContent != null)
            {
                builder.AddAttribute(3, "ChildContent", childContent);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps a string as a fragment. A null value renders no text.
        /// </summary>
        private static RenderFragment Text(string? value) => builder => builder.AddContent(0, value);

        /// <summary>
        /// Like Text, but wraps the content in a b element.
        /// </summary>
        private static RenderFragment Bold(string? value) => builder =>
        {
            builder.OpenElement(0, "b");
            builder.AddContent(1, value);
            builder.CloseElement();
        };
    }
}
