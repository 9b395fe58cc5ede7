/*
 * Renders a membership pricing page with a plan chooser and a feature comparison, built directly
 * through RenderTreeBuilder. Each time parameters arrive, OnParametersSetAsync sums the cheat
 * counts, fetches the free game count from the injected game service, and then rebuilds the plan
 * cards and comparison rows from PricingOverview. Plan cards come from up to four memberships
 * looked up by enum id. The yearly non-recurring plan is kept apart and is shown only in
 * single-purchase mode. Selection and mode state persist across rebuilds and change through click
 * callbacks. Computed properties derive the button text, link, disabled state and billing note
 * from that state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;
using Cytavan.Models.Payment;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Pricing;

public class ClientPricingOverview : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Inject]
    private IGameClientService _gameClientService { get; init; }

    /// <summary>
    /// Marked required for editors, but OnParametersSetAsync still tolerates null by returning
    /// before any rebuild, which leaves the earlier plan and row state in place.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public PricingOverviewDto PricingOverview
    {
        get; set;
    }

    /// <summary>
    /// Null means no current membership, and the main button then uses the purchase wording. When
    /// set, IsCurrentPlan marks the card whose MembershipId matches.
    /// </summary>
    [Parameter]
    public ActiveMembershipDto? ActiveMembership
    {
        get; set;
    }

    /// <summary>
    /// Holds the cards shown in normal mode, in display order: yearly recurring, three-month,
    /// monthly, each only if its membership exists. The yearly non-recurring plan is never added
    /// here.
    /// </summary>
    private readonly List<PricingOverviewMembershipModel>
        _promotedPlans = new();

    /// <summary>
    /// Rebuilt in full on every parameter set and handed to ClientPricingComparison as a read-only
    /// list.
    /// </summary>
    private readonly List<ClientPricingComparisonRow>
        _comparisonRows = new();

    /// <summary>
    /// Pairs an icon file name with its alt text; both are inserted into the image markup built
    /// below.
    /// </summary>
    private static readonly (string File, string Name)[] PaymentMethods =
    {
        ("visa", "VISA"),
        ("mastercard", "Mastercard"),
        ("amex", "AMEX"),
        ("cartes_bancaires", "Cartes Bancaires"),
        ("paypal", "PayPal"),
        ("revolut", "Revolut"),
        ("klarna", "Klarna"),
        ("sepa", "SEPA"),
        ("google_pay", "Google Pay"),
        ("apple_pay", "Apple Pay"),
        ("amazon_pay", "Amazon Pay"),
        ("link", "Link")
    };

    /// <summary>
    /// Built once per type as raw HTML and emitted with AddMarkupContent in the footer, so these
    /// strings are not HTML-encoded. For example, ("visa", "VISA") becomes an img pointing at
    /// methods_colored_no_bg/visa.svg with alt text VISA.
    /// </summary>
    private static readonly string PaymentMethodsMarkup = string.Join(
        " ",
        PaymentMethods.Select(method =>
            $"<img src=\"/images/icons/pricing/methods_colored_no_bg/{method.File}.svg\" height=\"48\" width=\"70\" alt=\"{method.Name}\">"));

    /// <summary>
    /// Survives rebuilds: BuildPlanOptions reads its MembershipId before clearing the plans, then
    /// reselects the matching newly created object.
    /// </summary>
    private PricingOverviewMembershipModel? _selectedPlan;

    /// <summary>
    /// Null whenever the premium button is disabled or nothing is selected, so the button gets no
    /// link. Otherwise, a plan with id 5 yields /pricing/summary/5.
    /// </summary>
    private string? _selectedPlanHref
    {
        get
        {
            string? href = null;

            if (!_isPremiumButtonDisabled && _selectedPlan is not null)
            {
                href = $"/pricing/summary/{_selectedPlan.MembershipId}";
            }

            return href;

        }
    }

    /// <summary>
    /// Created from the recurring twelve-month membership. It is also the default selection and the
    /// plan restored when the single-purchase switch is turned off.
    /// </summary>
    private PricingOverviewMembershipModel? _yearlyRecurring;

    /// <summary>
    /// Created from the non-recurring twelve-month membership. It is shown as the lone card only in
    /// single-purchase mode and serves as the last fallback selection.
    /// </summary>
    private PricingOverviewMembershipModel? _yearlyNonRecurring;

    /// <summary>
    /// False shows the plan chooser view and true the comparison view; both tab buttons and the
    /// comparison's select button set it.
    /// </summary>
    private bool _isComparisonShown;

    /// <summary>
    /// Set by the switch and by SelectPlan. BuildPlanOptions forces it back to false when either
    /// yearly plan is absent.
    /// </summary>
    private bool _isSinglePurchaseOption;

    private int _totalCheatCount;

    private int _freeGamesCount;

    /// <summary>
    /// Passes the rating count into the localized text, using a fixed fallback string when the
    /// overview or its count is null.
    /// </summary>
    private string _trustpilotReviewText =>
        _localizer["pricing_reviews_short", PricingOverview?.TrustpilotNumberOfRatings ?? "6326"];

    /// <summary>
    /// Adds a modifier class in single-purchase mode, when only one card is rendered.
    /// </summary>
    private string _plansClass =>
        "client-pricing-overview__plans" +
        (_isSinglePurchaseOption
            ? " client-pricing-overview__plans--single"
            : string.Empty);

    private bool _isSinglePurchasePlanSelected =>
        _yearlyNonRecurring is not null &&
        _selectedPlan?.MembershipId == _yearlyNonRecurring.MembershipId;

    private bool _isYearlyRecurringSelected =>
        _yearlyRecurring is not null &&
        _selectedPlan?.MembershipId == _yearlyRecurring.MembershipId;

    /// <summary>
    /// The switch shows only when both yearly plans exist and the user is either already in
    /// single-purchase mode or has the yearly recurring card selected. Picking the monthly card,
    /// for example, hides it.
    /// </summary>
    private bool _isSinglePurchaseSwitchVisible =>
        _yearlyNonRecurring is not null &&
        _yearlyRecurring is not null &&
        (_isSinglePurchaseOption || _isYearlyRecurringSelected);

    /// <summary>
    /// In single-purchase mode the button stays disabled until the non-recurring card itself is
    /// clicked, because turning the mode on clears the selection.
    /// </summary>
    private bool _isPremiumButtonDisabled =>
        _isSinglePurchaseOption && !_isSinglePurchasePlanSelected;

    /// <summary>
    /// In single-purchase mode the note shows the non-recurring plan's summary even before that
    /// card is selected. Otherwise it follows the selection and is null when nothing is selected.
    /// </summary>
    private string? _billingSummaryText =>
        _isSinglePurchaseOption
            ? _yearlyNonRecurring?.BillingSummary
            : _selectedPlan?.BillingSummary;

    private string? _premiumButtonText =>
        ActiveMembership is null
            ? _localizer["premium_btn"]
            : _localizer["pricing_upgrade_premium_button"];

    /// <summary>
    /// Runs on every parameter set. The cheat total and free game count must be assigned before
    /// BuildComparisonRows, which reads both.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (PricingOverview is null)
        {
            return;
        }

        _totalCheatCount =
            PricingOverview.FreeCheatCount +
            PricingOverview.PremiumCheatCount;

        // Refreshed on every parameter set; plan and row rebuilding happen only after this call
        // completes.
        _freeGamesCount =
            await _gameClientService.GetFreeGamesCountAsnyc();

        BuildPlanOptions();
        BuildComparisonRows();
    }

    private void BuildPlanOptions()
    {
        // Captured before the lists are cleared so the user's choice can be found again among the
        // newly created plan objects.
        long? selectedMembershipId = _selectedPlan?.MembershipId;

        _promotedPlans.Clear();
        _yearlyRecurring = null;
        _yearlyNonRecurring = null;

        // Without memberships or a currency symbol no card is built, so the lists stay empty and
        // the selection is dropped.
        if (PricingOverview.Memberships is null ||
            PricingOverview.CurrencySymbol is null)
        {
            _selectedPlan = null;
            return;
        }

        MembershipDto? monthly = FindMembership(Memberships.MonthlySub);
        MembershipDto? threeMonths = FindMembership(Memberships.ThreeMonthSub);
        MembershipDto? yearlyRecurring =
            FindMembership(Memberships.TwelveMonthSub);
        MembershipDto? yearlyNonRecurring =
            FindMembership(Memberships.TwelveMonth);

        // The order of the Add calls sets the card order. Only this plan is flagged best value,
        // which makes it the default selection.
        if (yearlyRecurring is not null)
        {
            _yearlyRecurring = CreatePlan(
                yearlyRecurring,
                _localizer[
                    "pricing2_overview_billed_annually",
                    PricingOverview.CurrencySymbol,
                    FormatPrice(yearlyRecurring.FullPrice),
                    yearlyRecurring.RuntimeDays
                ],
                monthly,
                isBestValue: true);

            _promotedPlans.Add(_yearlyRecurring);
        }

        if (threeMonths is not null)
        {
            _promotedPlans.Add(CreatePlan(
                threeMonths,
                _localizer[
                    "pricing2_overview_3_month_plan_billing_cycle",
                    PricingOverview.CurrencySymbol,
                    FormatPrice(threeMonths.FullPrice),
                    threeMonths.RuntimeDays
                ],
                monthly));
        }

        // The monthly plan is its own baseline, so CalculateSavePercentage returns null for it and
        // it shows no save text.
        if (monthly is not null)
        {
            _promotedPlans.Add(CreatePlan(
                monthly,
                _localizer[
                    "pricing2_overview_1_month_plan_billing_cycle",
                    monthly.RuntimeDays
                ],
                monthly));
        }

        // Kept out of _promotedPlans; it is reachable only through the single-purchase switch or
        // as a fallback selection.
        if (yearlyNonRecurring is not null)
        {
            _yearlyNonRecurring = CreatePlan(
                yearlyNonRecurring,
                _localizer[
                    "pricing2_overview_billed_annually_nonrecurring",
                    PricingOverview.CurrencySymbol,
                    FormatPrice(yearlyNonRecurring.FullPrice),
                    yearlyNonRecurring.RuntimeDays
                ],
                monthly);
        }

        // Single-purchase mode needs both yearly plans, one for the switch to appear from and one
        // to show, so the mode is dropped if either is missing.
        if (_isSinglePurchaseOption)
        {
            if (_yearlyRecurring is null || _yearlyNonRecurring is null)
            {
                _isSinglePurchaseOption = false;
            }
        }

        // In single-purchase mode with nothing chosen yet, the selection stays empty so the button
        // remains disabled until the card is clicked.
        if (_isSinglePurchaseOption &&
            selectedMembershipId is null)
        {
            _selectedPlan = null;
            return;
        }

        // With no earlier choice, the default plan is picked. Otherwise the same id is looked up
        // among the promoted cards, and a miss falls back to the non-recurring plan. Because that
        // plan never sits in the list, this fallback also restores it when it was the earlier
        // choice.
        _selectedPlan = selectedMembershipId is null
            ? GetDefaultSelectedPlan()
            : _promotedPlans.FirstOrDefault(
                plan => plan.MembershipId == selectedMembershipId.Value)
                ?? _yearlyNonRecurring;
    }

    /// <summary>
    /// Produces the comparison rows in fixed order. Counts are formatted with N0, so 12345 becomes
    /// 12,345 in an en-US culture. The remaining cells are the literal tokens __check__,
    /// __double_check__ and __dash__ rather than localized text.
    /// </summary>
    private void BuildComparisonRows()
    {
        _comparisonRows.Clear();

        // The premium column shows the total of free and premium cheats computed in
        // OnParametersSetAsync; the basic column shows only the free ones.
        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_1_reason"],
            BasicValue = PricingOverview.FreeCheatCount.ToString("N0"),
            PremiumValue = _totalCheatCount.ToString("N0")
        });

        // The only row whose premium value is flagged for highlighting.
        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_2_reason"],
            BasicValue = _localizer["princing2_row_2_left"],
            PremiumValue = _localizer["princing2_row_2_right"],
            PremiumValueHighlight = true
        });

        // The basic column uses the count fetched from the game service; the premium column uses
        // the overview's GameCount.
        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_3_reason"],
            BasicValue = _freeGamesCount.ToString("N0"),
            PremiumValue = PricingOverview.GameCount.ToString("N0")
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_4_reason"],
            BasicValue = "__check__",
            PremiumValue = "__double_check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_5_reason"],
            BasicValue = "__check__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_6_reason"],
            BasicValue = "__check__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_7_reason"],
            BasicValue = "__check__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_8_reason"],
            BasicValue = "__dash__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_9_reason"],
            BasicValue = "__dash__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_10_reason"],
            BasicValue = "__dash__",
            PremiumValue = "__check__"
        });

        _comparisonRows.Add(new ClientPricingComparisonRow
        {
            Label = _localizer["princing2_row_12_reason"],
            BasicValue = "__dash__",
            PremiumValue = "__check__"
        });
    }

    /// <summary>
    /// Matches by casting the enum value to long and comparing it with Id. Returns null if the list
    /// is null or has no match, and the first match if several share an id.
    /// </summary>
    private MembershipDto? FindMembership(Memberships membership)
    {
        return PricingOverview.Memberships?.FirstOrDefault(
            membershipModel => membershipModel.Id == (long)membership);
    }

    /// <summary>
    /// The monthly membership is passed in as the baseline for the save percentage. DurationText
    /// joins the day count with a localized unit word, and a null currency symbol becomes an empty
    /// string.
    /// </summary>
    private PricingOverviewMembershipModel CreatePlan(
        MembershipDto membership,
        string billingCycleWording,
        MembershipDto? monthly,
        bool isBestValue = false)
    {
        return new PricingOverviewMembershipModel
        {
            MembershipId = membership.Id,
            DurationDays = membership.RuntimeDays.ToString(),
            DurationText = $"{membership.RuntimeDays} {_localizer["pricing2_membership_days"]}",
            CurrencySymbol = PricingOverview.CurrencySymbol ?? string.Empty,
            MonthlyPrice = FormatPrice(membership.MonthlyPrice),
            TotalPrice = FormatPrice(membership.FullPrice),
            BillingSummary = BuildBillingSummary(membership),
            BillingCycleWording = billingCycleWording,
            SavePercentage = CalculateSavePercentage(monthly, membership),
            IsBestValue = isBestValue,
            IsRecurring = membership.IsRecurring
        };
    }

    /// <summary>
    /// Returns null when there is no usable baseline, when either price is zero or negative, or
    /// when the plan is not cheaper per month. Example: monthly 10.00 and plan 6.00 give (1 - 0.6)
    /// * 100 = 40; a result of 12.5 rounds away from zero to 13.
    /// </summary>
    private static int? CalculateSavePercentage(
        MembershipDto? monthly,
        MembershipDto membership)
    {
        if (monthly is null ||
            monthly.MonthlyPrice <= 0 ||
            membership.MonthlyPrice <= 0 ||
            membership.MonthlyPrice >= monthly.MonthlyPrice)
        {
            return null;
        }

        decimal savePercentage =
            (1 - (membership.MonthlyPrice / monthly.MonthlyPrice)) *
            100;

        return (int)Math.Round(
            savePercentage,
            MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Uses the decimal's own scale as the number of decimals, so 9.90m prints as 9.90 and 10m as
    /// 10. Group separators and the current culture apply, giving 1,234.5 for 1234.5m in en-US.
    /// </summary>
    private static string FormatPrice(decimal price)
    {
        return price.ToString($"N{price.Scale}");
    }

    /// <summary>
    /// Chooses the recurring or one-time wording from IsRecurring, then fills in the currency, the
    /// formatted full price and the runtime days.
    /// </summary>
    private string BuildBillingSummary(MembershipDto membership)
    {
        string key = membership.IsRecurring
            ? "pricing_recurring_billing_summary"
            : "pricing_one_time_billing_summary";

        return _localizer[
            key,
            PricingOverview.CurrencySymbol ?? string.Empty,
            FormatPrice(membership.FullPrice),
            membership.RuntimeDays];
    }

    /// <summary>
    /// Compares by id, so a match holds across plan objects from different rebuilds; false when
    /// nothing is selected.
    /// </summary>
    private bool IsSelected(PricingOverviewMembershipModel plan)
    {
        return _selectedPlan?.MembershipId == plan.MembershipId;
    }

    /// <summary>
    /// False when there is no active membership.
    /// </summary>
    private bool IsCurrentPlan(PricingOverviewMembershipModel plan)
    {
        return ActiveMembership?.MembershipId == plan.MembershipId;
    }

    /// <summary>
    /// Prefers the best-value card, then the first promoted card, then the non-recurring plan; null
    /// only when no plan was built.
    /// </summary>
    private PricingOverviewMembershipModel? GetDefaultSelectedPlan()
    {
        return _promotedPlans.FirstOrDefault(plan => plan.IsBestValue) ??
            _promotedPlans.FirstOrDefault() ??
            _yearlyNonRecurring;
    }

    /// <summary>
    /// Clicking any card selects it. Single-purchase mode is set exactly when the clicked plan is
    /// the non-recurring one, so clicking a promoted card leaves that mode.
    /// </summary>
    private Task SelectPlan(PricingOverviewMembershipModel plan)
    {
        _selectedPlan = plan;
        _isSinglePurchaseOption =
            _yearlyNonRecurring is not null &&
            plan.MembershipId == _yearlyNonRecurring.MembershipId;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Turning the switch on clears the selection, so the user must confirm by clicking the single
    /// card. Turning it off selects the yearly recurring plan, or the default plan if that is
    /// absent.
    /// </summary>
    private void ToggleSinglePurchaseOption(bool value)
    {
        _isSinglePurchaseOption = value;

        if (_isSinglePurchaseOption)
        {
            _selectedPlan = null;
            return;
        }

        _selectedPlan = _yearlyRecurring ?? GetDefaultSelectedPlan();
    }

    private void ShowSelectPlan()
    {
        _isComparisonShown = false;
    }

    private void ShowComparePlans()
    {
        _isComparisonShown = true;
    }

    /// <summary>
    /// A tab is active when its kind matches _isComparisonShown; for example, GetTabClass(true)
    /// adds is-active only while the comparison is shown.
    /// </summary>
    private string GetTabClass(bool isComparisonTab)
    {
        bool isActive = _isComparisonShown == isComparisonTab;

        return "client-pricing-overview__tab" +
            (isActive ? " is-active" : string.Empty);
    }

    /// <summary>
    /// The negated comparison covers both null and zero, since a null int? is never greater than
    /// zero; in either case no save text is shown.
    /// </summary>
    private string GetSaveText(PricingOverviewMembershipModel plan)
    {
        if (!(plan.SavePercentage > 0))
        {
            return string.Empty;
        }

        return _localizer[
            "pricing_save_percentage",
            plan.SavePercentage ?? 0];
    }

    /// <summary>
    /// Sequence numbers are fixed per call site. Each helper is wrapped in a region so it can
    /// number from zero without clashing with the caller's numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "client-pricing-overview background-with-image-fadeout");

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "client-pricing-overview__stage");

        builder.OpenRegion(4);
        RenderHeader(builder);
        builder.CloseRegion();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "client-pricing-overview__content");

        builder.OpenRegion(7);
        RenderBenefits(builder);
        builder.CloseRegion();

        builder.OpenRegion(8);
        RenderPanel(builder);
        builder.CloseRegion();

        builder.CloseElement();

        builder.OpenRegion(9);
        RenderFooter(builder);
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The title text comes from the localizer through MudText's ChildContent fragment.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "client-pricing-overview__header");

        builder.OpenComponent<MudBlazor.MudText>(2);
        builder.AddComponentParameter(3, "Typo", MudBlazor.Typo.h2);
        builder.AddComponentParameter(4, "Class", "client-pricing-overview__title");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, _localizer["princing2_h1"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The intro text is wrapped in MarkupString, so the localized value is rendered as HTML rather
    /// than encoded.
    /// </summary>
    private void RenderBenefits(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "aside");
        builder.AddAttribute(1, "class", "client-pricing-overview__benefits");

        builder.AddMarkupContent(2, "<div class=\"client-pricing-overview__premium-mark\" aria-hidden=\"true\"></div>");

        builder.OpenComponent<CytavanPlainText>(3);
        builder.AddComponentParameter(4, "Class", "client-pricing-overview__intro");
        builder.AddComponentParameter(5, "Typo", MudBlazor.Typo.inherit);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, new MarkupString(_localizer["princing2_txt_1"].Value))));
        builder.CloseComponent();

        builder.OpenRegion(7);
        RenderProofList(builder, "client-pricing-overview__proof-list");
        builder.CloseRegion();

        builder.CloseElement();
    }

    /// <summary>
    /// Shared by the benefits aside and the footer, which pass different list classes. Each call
    /// sits in its own region, so the same sequence numbers can be reused.
    /// </summary>
    private void RenderProofList(RenderTreeBuilder builder, string listClass)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", listClass);

        builder.OpenElement(2, "li");
        builder.AddMarkupContent(3, "<span class=\"client-pricing-overview__proof-icon icon-guarantee\"></span> ");
        builder.OpenElement(4, "span");
        builder.AddContent(5, _localizer["pricing_money_back_guarantee"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(6, "li");
        builder.OpenElement(7, "a");
        // Both the review link target and the review count text come from localization; the link
        // opens in a new tab.
        builder.AddAttribute(8, "href", _localizer["footer_trustpilot_link"].Value);
        builder.AddAttribute(9, "target", "_blank");
        builder.AddMarkupContent(10, "<span class=\"client-pricing-overview__proof-icon icon-trustpilot\"></span> ");
        builder.OpenElement(11, "span");
        builder.AddContent(12, _trustpilotReviewText);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "li");
        builder.AddMarkupContent(14, "<span class=\"client-pricing-overview__proof-icon icon-trusted\"></span> ");
        builder.OpenElement(15, "span");
        builder.AddContent(16, _localizer["pricing_trusted_by_millions"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The tab handlers are created through EventCallback with this component as receiver, so the
    /// component re-renders after a click. Only one of the two views is built per render.
    /// </summary>
    private void RenderPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "client-pricing-overview__panel");

        builder.OpenElement(2, "nav");
        builder.AddAttribute(3, "class", "client-pricing-overview__tabs");
        builder.AddAttribute(4, "aria-label", _localizer["pricing_tabs_aria"].Value);

        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", GetTabClass(false));
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSelectPlan));
        builder.AddContent(9, _localizer["pricing_select_plan_tab"].Value);
        builder.CloseElement();

        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "type", "button");
        builder.AddAttribute(12, "class", GetTabClass(true));
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowComparePlans));
        builder.AddContent(14, _localizer["pricing_compare_plans_tab"].Value);
        builder.CloseElement();

        builder.CloseElement();

        if (_isComparisonShown)
        {
            builder.OpenRegion(15);
            RenderComparison(builder);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(16);
            RenderPlanChooser(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The comparison view's button switches back to the plan chooser rather than selecting a plan
    /// itself.
    /// </summary>
    private void RenderComparison(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ClientPricingComparison>(0);
        builder.AddComponentParameter(1, "Rows", (IReadOnlyList<ClientPricingComparisonRow>)_comparisonRows);
        builder.AddComponentParameter(2, "BasicHeaderText", _localizer["pricing_comparison_header_free"].Value);
        builder.AddComponentParameter(3, "PremiumHeaderText", _localizer["pricing_comparison_header_premium"].Value);
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "client-pricing-overview__comparison-action");

        builder.OpenComponent<CytavanButton>(6);
        builder.AddComponentParameter(7, "Text", _localizer["pricing_select_plan_button"].Value);
        builder.AddComponentParameter(8, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(9, "Variant", MudBlazor.Variant.Outlined);
        builder.AddComponentParameter(10, "Class", "client-pricing-overview__select-plan-button");
        builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSelectPlan));
        builder.AddComponentParameter(12, "DivClass", "client-pricing-overview__select-plan-button-wrap");
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderPlanChooser(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "client-pricing-overview__chooser-label");
        builder.AddContent(2, _localizer["pricing_choose_header_1"].Value);
        builder.AddContent(3, " ");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "client-pricing-overview__premium-inline");
        builder.AddMarkupContent(6, "<span class=\"client-pricing-overview__premium-inline-icon\" aria-hidden=\"true\"></span> ");
        builder.AddContent(7, _localizer["pricing_choose_header_2"].Value);
        builder.CloseElement();
        builder.AddContent(8, " ");
        builder.AddContent(9, _localizer["pricing_choose_header_3"].Value);
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", _plansClass);

        // Single-purchase mode renders only the non-recurring card, with full-year wording, its
        // total price and no save badge. Otherwise every promoted card is rendered.
        if (_isSinglePurchaseOption && _yearlyNonRecurring is not null)
        {
            builder.OpenComponent<ClientPricingPlanCard>(12);
            builder.AddComponentParameter(13, "Plan", _yearlyNonRecurring);
            builder.AddComponentParameter(14, "IsSelected", IsSelected(_yearlyNonRecurring));
            builder.AddComponentParameter(15, "IsCurrentPlan", IsCurrentPlan(_yearlyNonRecurring));
            builder.AddComponentParameter(16, "BestValueText", _localizer["pricing_best_value"].Value);
            builder.AddComponentParameter(17, "CurrentPlanText", _localizer["pricing_current_plan"].Value);
            builder.AddComponentParameter(18, "PerMonthText", _localizer["pricing_overview_full_year"].Value);
            builder.AddComponentParameter(19, "ShowTotalPrice", true);
            builder.AddComponentParameter(20, "ShowSaveBadge", false);
            builder.AddComponentParameter(21, "SinglePurchaseBadgeText", _localizer["pricing_overview_switch_single_purchase"].Value);
            builder.AddComponentParameter(22, "IsSinglePurchaseOption", true);
            builder.AddComponentParameter(23, "Selected", EventCallback.Factory.Create<PricingOverviewMembershipModel>(this, SelectPlan));
            builder.CloseComponent();
        }
        else
        {
            // Every card in the loop uses the same sequence numbers, 24 to 32, because the numbers
            // identify the call site and not the item.
            foreach (PricingOverviewMembershipModel plan in _promotedPlans)
            {
                builder.OpenComponent<ClientPricingPlanCard>(24);
                builder.AddComponentParameter(25, "Plan", plan);
                builder.AddComponentParameter(26, "IsSelected", IsSelected(plan));
                builder.AddComponentParameter(27, "IsCurrentPlan", IsCurrentPlan(plan));
                builder.AddComponentParameter(28, "BestValueText", _localizer["pricing_best_value"].Value);
                builder.AddComponentParameter(29, "CurrentPlanText", _localizer["pricing_current_plan"].Value);
                builder.AddComponentParameter(30, "PerMonthText", _localizer["pricing_overview_per_month"].Value);
                builder.AddComponentParameter(31, "SaveText", GetSaveText(plan));
                builder.AddComponentParameter(32, "Selected", EventCallback.Factory.Create<PricingOverviewMembershipModel>(this, SelectPlan));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "client-pricing-overview__billing-row");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "client-pricing-overview__billing-note");
        builder.AddContent(37, _billingSummaryText);
        builder.CloseElement();

        // The switch appears only under the conditions in _isSinglePurchaseSwitchVisible and
        // passes each new value to ToggleSinglePurchaseOption.
        if (_isSinglePurchaseSwitchVisible)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "client-pricing-overview__single-purchase-toggle");

            builder.OpenComponent<MudBlazor.MudSwitch<bool>>(40);
            builder.AddComponentParameter(41, "Value", _isSinglePurchaseOption);
            builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, ToggleSinglePurchaseOption));
            builder.AddComponentParameter(43, "Color", MudBlazor.Color.Primary);
            builder.AddComponentParameter(44, "Size", MudBlazor.Size.Small);
            builder.AddComponentParameter(45, "ThumbIconColor", MudBlazor.Color.Primary);
            builder.AddComponentParameter(46, "Label", _localizer["pricing_overview_switch_single_purchase"].Value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();

        // Both the disabled state and Href derive from the selection, so the button links to the
        // summary page only when it is enabled and a plan is chosen.
        builder.OpenComponent<CytavanButton>(47);
        builder.AddComponentParameter(48, "Text", _premiumButtonText);
        builder.AddComponentParameter(49, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(50, "FullWidth", true);
        builder.AddComponentParameter(51, "Width", "100%");
        builder.AddComponentParameter(52, "IsClient", true);
        builder.AddComponentParameter(53, "IconClass", "client-pricing-overview__cart-icon");
        builder.AddComponentParameter(54, "Variant", MudBlazor.Variant.Filled);
        builder.AddComponentParameter(55, "Color", MudBlazor.Color.Primary);
        builder.AddComponentParameter(56, "Class", "client-pricing-overview__premium-button");
        builder.AddComponentParameter(57, "Disabled", _isPremiumButtonDisabled);
        builder.AddComponentParameter(58, "Href", _selectedPlanHref);
        builder.AddComponentParameter(59, "DivClass", "client-pricing-overview__premium-button-wrap");
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the proof list again with a mobile class, followed by the prebuilt payment method
    /// images as raw markup.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "client-pricing-overview__footer");

        builder.OpenRegion(2);
        RenderProofList(builder, "client-pricing-overview__mobile-proof-list");
        builder.CloseRegion();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "client-pricing-overview__payment-methods");
        builder.AddAttribute(5, "aria-label", _localizer["pricing_payment_methods"].Value);
        builder.AddMarkupContent(6, PaymentMethodsMarkup);
        builder.CloseElement();

        builder.CloseElement();
    }
}
