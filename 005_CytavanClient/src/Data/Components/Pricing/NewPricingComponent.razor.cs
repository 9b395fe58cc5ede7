/*
 * Renders a pricing section as a hand-built Blazor render tree: a header, a basic-versus-premium
 * comparison table, a strip of four membership tabs and a rating banner. OnInitializedAsync loads
 * the user profile to pick the tab shown first. OnParametersSetAsync copies counts from
 * PricingOverview, asks the game service for the free game count and turns four memberships,
 * chosen by Id, into display models kept in fields. BuildRenderTree reads only those fields and
 * the localizer, so the output reflects the last parameter set. Each Build or Add helper wraps its
 * output in a region so its own sequence numbers can restart at 0.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components.PricingTabs;
using Cytavan.Models.Payment;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Pricing;

/// <summary>
/// Derives straight from ComponentBase and overrides BuildRenderTree instead of using Razor markup,
/// so every element, attribute and child component is emitted by the methods below.
/// </summary>
public class NewPricingComponent : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    [Inject]
    private IGameClientService _gameClientService { get; init; } = null!;
    
    [Inject]
    private UserProfileStorageService _profileService { get; init; } = null!;
    
    /// <summary>
    /// EditorRequired only makes tooling warn when the parameter is missing; at runtime a null
    /// value is still possible, which is why OnParametersSetAsync checks it.
    /// </summary>
    [Parameter, EditorRequired]
    public PricingOverviewDto PricingOverview { get; set; } = null!;

    /// <summary>
    /// Sum of free and premium cheats, shown in the premium column of the first comparison row.
    /// </summary>
    private int _totalCheatCount;
    private int _totalGameCount;
    /// <summary>
    /// Shown in the basic column of the first comparison row against _totalCheatCount.
    /// </summary>
    private int _freeGameCheatCount;
    /// <summary>
    /// Comes from the game service, not from PricingOverview, and is refreshed on every parameter
    /// set.
    /// </summary>
    private int _freeGamesCount;
    /// <summary>
    /// Passed to MudTabs as ActivePanelIndex; 0 selects the first panel (MonthlyRecurring) and 2
    /// the third (YearlyRecurring), following the panel order in BuildMembershipTabs.
    /// </summary>
    private int _showPanelIndex;
    /// <summary>
    /// These three stay null until a parameter set supplies all three rating values;
    /// BuildTrustpilot then falls back to fixed strings for the two text values.
    /// </summary>
    private string? trustpilotImgPath;
    private string? trustpilotNumberofRatings;
    private string? trustpilotOverallRatings;
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Blazor renders once when this method first yields and again after it completes, so the
        // first render can still use tab index 0 and the empty membership models.
        var profile = await _profileService.LoadAsync(true);
        
        // Users who have had premium before get the third tab as the active one; everyone else
        // keeps the default index 0.
        if (profile.HasBeenPremium)
            _showPanelIndex = 2;
    }

    protected override async Task OnParametersSetAsync()
    {
        // This runs after OnInitializedAsync and again whenever the parent passes new parameters,
        // so every derived field below is recomputed each time.
        await base.OnParametersSetAsync();
        if (PricingOverview is not null)
        {
            // Example: FreeCheatCount 10 and PremiumCheatCount 40 give _totalCheatCount 50, while
            // _freeGameCheatCount stays 10.
            _totalCheatCount = PricingOverview.FreeCheatCount + PricingOverview.PremiumCheatCount;
            _totalGameCount = PricingOverview.GameCount;
            _freeGameCheatCount = PricingOverview.FreeCheatCount;
            // Awaited on each parameter set, so the service is called again even when
            // PricingOverview is unchanged.
            _freeGamesCount = await _gameClientService.GetFreeGamesCountAsnyc();

            // Both values are needed to build the models; if either is null the four models keep
            // whatever they held before, which on the first pass is the empty instances created at
            // the field declarations.
            if (PricingOverview.Memberships is not null && PricingOverview.CurrencySymbol is not null)
            {
                // First throws InvalidOperationException when no membership has Id 2, and that
                // exception escapes the lifecycle method. The Id-to-field mapping is 2 to
                // YearlyRecurring, 4 to MonthlyRecurring, 1 to ThreeMonthRecurring and 3 to
                // Yearly.
                var mm_monthly = PricingOverview.Memberships.Where(m => m.Id == 2).First();
                YearlyRecurring = new PricingOverviewMembershipModel()
                {
                    MembershipId = mm_monthly.Id,
                    CurrencySymbol = PricingOverview.CurrencySymbol,
                    BillingCycleWording = _localizer["pricing2_overview_billed_annually", PricingOverview.CurrencySymbol, mm_monthly.FullPrice.ToString($"N{mm_monthly.FullPrice.Scale}"), mm_monthly.RuntimeDays],
                    DurationDays = $"{mm_monthly.RuntimeDays} {_localizer["pricing2_membership_days"]}",
                    MonthlyPrice = mm_monthly.MonthlyPrice.ToString($"N{mm_monthly.MonthlyPrice.Scale}"),
                    TotalPrice = PricingOverview.CurrencySymbol + " " + mm_monthly.FullPrice.ToString($"N{mm_monthly.FullPrice.Scale}"),
                };
                // Membership Id 4 fills MonthlyRecurring, and its billing wording receives only
                // the runtime days, not the currency or the price.
                var threeMonthRecc = PricingOverview.Memberships.Where(m => m.Id == 4).First();
                MonthlyRecurring = new PricingOverviewMembershipModel()
                {
                    MembershipId = threeMonthRecc.Id,
                    CurrencySymbol = PricingOverview.CurrencySymbol,
                    BillingCycleWording = _localizer["pricing2_overview_1_month_plan_billing_cycle", threeMonthRecc.RuntimeDays],
                    DurationDays = $"{threeMonthRecc.RuntimeDays} {_localizer["pricing2_membership_days"]}",
                    MonthlyPrice = threeMonthRecc.MonthlyPrice.ToString($"N{threeMonthRecc.MonthlyPrice.Scale}"),
                    TotalPrice = PricingOverview.CurrencySymbol + " " + threeMonthRecc.FullPrice.ToString($"N{threeMonthRecc.FullPrice.Scale}"),
                };
                // Membership Id 1 fills ThreeMonthRecurring, whose wording takes currency, full
                // price and runtime days like the model built above.
                var imm_monthly = PricingOverview.Memberships.Where(m => m.Id == 1).First();
                ThreeMonthRecurring = new PricingOverviewMembershipModel()
                {
                    MembershipId = imm_monthly.Id,
                    CurrencySymbol = PricingOverview.CurrencySymbol,
                    BillingCycleWording = _localizer["pricing2_overview_3_month_plan_billing_cycle", PricingOverview.CurrencySymbol, imm_monthly.FullPrice.ToString($"N{imm_monthly.FullPrice.Scale}"), imm_monthly.RuntimeDays],
                    DurationDays = $"{imm_monthly.RuntimeDays} {_localizer["pricing2_membership_days"]}",
                    MonthlyPrice = imm_monthly.MonthlyPrice.ToString($"N{imm_monthly.MonthlyPrice.Scale}"),
                    TotalPrice = PricingOverview.CurrencySymbol + " " + imm_monthly.FullPrice.ToString($"N{imm_monthly.FullPrice.Scale}"),
                };
                // Membership Id 3 fills Yearly, which uses the non-recurring wording key and is
                // later shown in the last tab under NonRecurringTabTitle.
                var yearly = PricingOverview.Memberships.Where(m => m.Id == 3).First();
                Yearly = new PricingOverviewMembershipModel()
                {
                    MembershipId = yearly.Id,
                    CurrencySymbol = PricingOverview.CurrencySymbol,
                    BillingCycleWording = _localizer["pricing2_overview_billed_annually_nonrecurring", PricingOverview.CurrencySymbol, yearly.FullPrice.ToString($"N{yearly.FullPrice.Scale}"), yearly.RuntimeDays],
                    DurationDays = $"{yearly.RuntimeDays} {_localizer["pricing2_membership_days"]}",
                    MonthlyPrice = yearly.MonthlyPrice.ToString($"N{yearly.MonthlyPrice.Scale}"),
                    TotalPrice = PricingOverview.CurrencySymbol + " " + yearly.FullPrice.ToString($"N{yearly.FullPrice.Scale}"),
                };
            }

            // All three rating values must be present; with partial data none of the fields is
            // overwritten, so earlier values or the render-time fallbacks remain in use.
            if (PricingOverview.TrustpilotImagePath is not null && PricingOverview.TrustpilotOverallRatingNumber is not null && PricingOverview.TrustpilotNumberOfRatings is not null)
            {
                trustpilotImgPath = PricingOverview.TrustpilotImagePath;
                trustpilotNumberofRatings = PricingOverview.TrustpilotNumberOfRatings;
                trustpilotOverallRatings = PricingOverview.TrustpilotOverallRatingNumber;
            }
        };
    }

    /// <summary>
    /// Sequence numbers are literals tied to each call site so the diffing algorithm can match
    /// frames between renders. The helpers receive 2, 5, 6 and 7 and turn them into region ids, and
    /// inside a region numbering starts again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The outer container holds the header, the tables row and the rating banner in that
        // order; the inner div groups only the comparison table and the tabs side by side.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "new-pricing-container");
        BuildHeader(builder, 2);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "tables d-flex justify-center mt-6");
        BuildComparisonTable(builder, 5);
        BuildMembershipTabs(builder, 6);
        builder.CloseElement();
        BuildTrustpilot(builder, 7);
        builder.CloseElement();
    }

    private void BuildHeader(RenderTreeBuilder builder, int sequence)
    {
        // The region keeps the literal numbers below separate from those used by the caller.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "header");
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Color", MudBlazor.Color.Primary);
        builder.AddComponentParameter(4, "Typo", Typo.h2);
        // Passing a string to AddContent HTML-encodes it, so this heading shows its resource text
        // verbatim.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, _localizer["princing2_h1"].Value)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.inherit);
        builder.AddComponentParameter(8, "Class", "mt-3 mb-5");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "b");
            // MarkupString inserts the resource value as raw HTML, so this text may carry its own
            // tags, unlike the heading above.
            content.AddContent(1, new MarkupString(_localizer["princing2_txt_1"].Value));
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void BuildComparisonTable(RenderTreeBuilder builder, int sequence)
    {
        // Markup snippets that render as empty divs styled by the checkmark and dash classes; they
        // are inserted through Markup, not as encoded text.
        const string checkmark = "<div class=\"checkmark\"></div>";
        const string dash = "<div class=\"dash\"></div>";

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tables__left d-flex flex-column px-6 py-7");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "tables__left__header d-flex pb-4");
        // Empty header cell that lines up with the reason column of each row.
        builder.AddMarkupContent(4, "<div class=\"tables__left__header__left\"></div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "tables__left__header__basic");
        builder.OpenComponent<MudText>(7);
        builder.AddComponentParameter(8, "Typo", Typo.body2);
        builder.AddAttribute(9, "ChildContent", BoldText("princing2_column_1_header"));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "tables__left__header__premium d-flex flex-row");
        builder.OpenComponent<MudIcon>(12);
        builder.AddComponentParameter(13, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(14, "Color", MudBlazor.Color.Secondary);
        builder.AddComponentParameter(15, "Icon", "pricing-crown-icon");
        builder.AddComponentParameter(16, "Class", "mr-2");
        builder.CloseComponent();
        builder.OpenComponent<MudText>(17);
        builder.AddComponentParameter(18, "Typo", Typo.body2);
        builder.AddComponentParameter(19, "Color", MudBlazor.Color.Secondary);
        builder.AddAttribute(20, "ChildContent", BoldText("princing2_column_2_header"));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Each row gets its own region sequence, from 21 to 31. Counts use "N0", so 1234 shows as
        // "1,234" under an en-US culture.
        AddRow(builder, 21, "tables__left__row mauer d-flex mt-8", "princing2_row_1_reason",
            PlainText(_freeGameCheatCount.ToString("N0")), PlainText(_totalCheatCount.ToString("N0")));
        AddRow(builder, 22, "tables__left__row d-flex mauer", "princing2_row_2_reason",
            LocalizedText("princing2_row_2_left"), LocalizedText("princing2_row_2_right"));
        AddRow(builder, 23, "tables__left__row d-flex mauer", "princing2_row_3_reason",
            PlainText(_freeGamesCount.ToString("N0")), PlainText(_totalGameCount.ToString("N0")));
        // The premium cell of this row stacks two checkmarks, the first with a right margin.
        AddRow(builder, 24, "tables__left__row d-flex mauer", "princing2_row_4_reason",
            Markup(checkmark), Markup("<div class=\"checkmark mr-2\"></div>" + checkmark));
        AddRow(builder, 25, "tables__left__row d-flex mauer", "princing2_row_5_reason",
            Markup(checkmark), Markup(checkmark));
        AddRow(builder, 26, "tables__left__row d-flex mauer", "princing2_row_6_reason",
            Markup(checkmark), Markup(checkmark));
        AddRow(builder, 27, "tables__left__row d-flex mauer", "princing2_row_7_reason",
            Markup(checkmark), Markup(checkmark));
        AddRow(builder, 28, "tables__left__row d-flex mauer", "princing2_row_8_reason",
            Markup(dash), Markup(checkmark));
        AddRow(builder, 29, "tables__left__row d-flex mauer", "princing2_row_9_reason",
            Markup(dash), Markup(checkmark));
        AddRow(builder, 30, "tables__left__row d-flex mauer", "princing2_row_10_reason",
            Markup(dash), Markup(checkmark));
        // Only this last row leaves out the mauer class used by the rows above it.
        AddRow(builder, 31, "tables__left__row d-flex", "princing2_row_12_reason",
            Markup(dash), Markup(checkmark));

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits one three-cell row: the localized reason, then the basic fragment, then the premium
    /// fragment. Callers supply any RenderFragment for the two value cells, so a cell can be plain
    /// text, localized text or raw markup.
    /// </summary>
    private void AddRow(RenderTreeBuilder builder, int sequence, string rowClass, string reasonKey, RenderFragment basic, RenderFragment premium)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", rowClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "tables__left__row__left");
        builder.AddContent(4, LocalizedText(reasonKey));
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "tables__left__row__basic");
        builder.AddContent(7, basic);
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "tables__left__row__premium");
        builder.AddContent(10, premium);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the four membership offers as MudTabs panels, opening on the panel at
    /// _showPanelIndex.
    /// </summary>
    private void BuildMembershipTabs(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tables__right px-6 py-6");
        builder.OpenComponent<MudTabs>(2);
        builder.AddComponentParameter(3, "Outlined", false);
        builder.AddComponentParameter(4, "MinimumTabWidth", "100px");
        builder.AddComponentParameter(5, "ActivePanelIndex", _showPanelIndex);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(tabs =>
        {
            // The order of these calls fixes the panel indexes 0 to 3 that _showPanelIndex refers
            // to.
            AddMembershipPanel(tabs, 0, TabTitle(MonthlyRecurring.DurationDays), MonthlyRecurring);
            AddMembershipPanel(tabs, 1, TabTitle(ThreeMonthRecurring.DurationDays), ThreeMonthRecurring);
            AddMembershipPanel(tabs, 2, TabTitle(YearlyRecurring.DurationDays), YearlyRecurring);
            // Only the last tab uses the title variant that adds the non-recurring small print.
            AddMembershipPanel(tabs, 3, NonRecurringTabTitle(Yearly.DurationDays), Yearly);
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps one membership model in a MudTabPanel, with tabContent as the tab header and a
    /// CytavanNewPricingMembershipTab as the body.
    /// </summary>
    private void AddMembershipPanel(RenderTreeBuilder builder, int sequence, RenderFragment tabContent, PricingOverviewMembershipModel model)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddAttribute(1, "TabContent", tabContent);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<CytavanNewPricingMembershipTab>(0);
            // The model object held in the field is passed as the parameter, so the tab shows
            // whatever OnParametersSetAsync last assigned to that field.
            content.AddComponentParameter(1, "PricingModel", model);
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Static because it uses no instance state; durationDays goes in as a string and is therefore
    /// HTML-encoded.
    /// </summary>
    private static RenderFragment TabTitle(string? durationDays) => builder =>
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.input);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, durationDays)));
        builder.CloseComponent();
    };

    private RenderFragment NonRecurringTabTitle(string? durationDays) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column");
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.input);
        // Unlike TabTitle, the duration text goes in as raw markup, with null turned into an empty
        // string first.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, new MarkupString(durationDays ?? ""))));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.inherit);
        builder.AddComponentParameter(7, "Class", "kleingedruckt");
        // Second line under the duration, styled by the kleingedruckt class and read from the
        // localizer.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, _localizer["pricing_non_reccuring"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Emits a rating banner wrapped in a single link whose address comes from the localizer and
    /// which opens in a new browsing context.
    /// </summary>
    private void BuildTrustpilot(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "trustpilot d-flex align-center justify-center mt-5");
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "href", _localizer["footer_trustpilot_link"].Value);
        builder.AddAttribute(4, "target", "_blank");
        builder.OpenElement(5, "p");
        builder.AddAttribute(6, "class", "trustpilot__text");
        builder.AddContent(7, _localizer["pricing2_trustpilot_customer"].Value);
        builder.CloseElement();
        builder.OpenElement(8, "p");
        builder.AddAttribute(9, "class", "ml-3");
        builder.AddContent(10, _localizer["pricing2_trustpilot_excellent"].Value);
        builder.CloseElement();
        builder.OpenComponent<MudImage>(11);
        builder.AddComponentParameter(12, "Class", "mx-3");
        // Src stays null until a parameter set supplied all three rating values.
        builder.AddComponentParameter(13, "Src", trustpilotImgPath);
        builder.AddComponentParameter(14, "Width", (int?)100);
        builder.CloseComponent();
        builder.OpenElement(15, "p");
        builder.AddAttribute(16, "class", "trustpilot__text");
        // When the rating fields are null, fixed fallback strings fill the two placeholders of the
        // localized sentence.
        builder.AddContent(17, _localizer["pricing2_trustpilot_stars", trustpilotOverallRatings ?? "4.5", trustpilotNumberofRatings ?? "1894"].Value);
        builder.CloseElement();
        builder.OpenComponent<MudImage>(18);
        builder.AddComponentParameter(19, "Class", "ml-3 mb-1");
        builder.AddComponentParameter(20, "Src", "/images/trustpilot/trustpilot_brandmark.webp");
        builder.AddComponentParameter(21, "Width", (int?)85);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps a localized string in a MudText with inherited typography; the key is looked up each
    /// time the fragment renders, not when it is created.
    /// </summary>
    private RenderFragment LocalizedText(string key) => builder =>
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.inherit);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, _localizer[key].Value)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Localized text inside a b element, used for the two column headers of the comparison table.
    /// </summary>
    private RenderFragment BoldText(string key) => builder =>
    {
        builder.OpenElement(0, "b");
        builder.AddContent(1, _localizer[key].Value);
        builder.CloseElement();
    };

    /// <summary>
    /// Text added this way is HTML-encoded.
    /// </summary>
    private static RenderFragment PlainText(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// The HTML is inserted unencoded, so callers pass only the fixed snippets defined in
    /// BuildComparisonTable.
    /// </summary>
    private static RenderFragment Markup(string html) => builder => builder.AddMarkupContent(0, html);


    /// <summary>
    /// Initialized with empty models so renders that happen before OnParametersSetAsync fills them,
    /// or when the memberships or currency symbol are null, read empty DurationDays instead of
    /// dereferencing null.
    /// </summary>
    private PricingOverviewMembershipModel MonthlyRecurring = new();
    private PricingOverviewMembershipModel ThreeMonthRecurring = new();
    private PricingOverviewMembershipModel YearlyRecurring = new();
    private PricingOverviewMembershipModel Yearly = new();
    
}
