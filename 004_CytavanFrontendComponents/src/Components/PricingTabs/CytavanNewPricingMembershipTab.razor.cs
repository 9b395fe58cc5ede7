/*
 * Renders one membership pricing card as a Blazor component, built by hand on a RenderTreeBuilder
 * instead of Razor markup. OnParametersSet picks the checkout link from Language and PricingModel,
 * and BuildRenderTree then lays out the currency and monthly price, a localized per-month label,
 * the billing-cycle text and a full-width button that points at that link. PricingModel must be
 * set before either runs, because both read it without a null check.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Payment;

namespace Cytavan.FrontendComponents.Components.PricingTabs;

public class CytavanNewPricingMembershipTab : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each plain element this component writes, so the
    /// stylesheet rules that select on it match these elements.
    /// </summary>
    private const string ScopeAttribute = "b-1nrb5wt3o2";

    [Inject] private IStringLocalizer _localizer { get; init; }

    [Parameter] public PricingOverviewMembershipModel PricingModel { get; set; }

    [Parameter] public string Language { get; set; }

    /// <summary>
    /// Only null counts as "not website", so an empty Language still takes the website branch and
    /// yields a link starting with two slashes.
    /// </summary>
    private bool _isWebsite => Language is not null;

    private string _btnUrl = string.Empty;

    /// <summary>
    /// Recomputed on every parameter change, so the button link follows a new Language or
    /// MembershipId. For example, Language "de" and MembershipId 5 give "/de/paymentsummary/5", and
    /// a null Language gives "/pricing/summary/5".
    /// </summary>
    protected override void OnParametersSet()
    {
        if (_isWebsite)
        {
            _btnUrl = $"/{Language}/paymentsummary/{PricingModel.MembershipId}";
        }
        else
        {
            _btnUrl = $"/pricing/summary/{PricingModel.MembershipId}";
        }

        base.OnParametersSet();
    }

    /// <summary>
    /// The sequence numbers are fixed per call site and keep rising through the nested fragments,
    /// which lets the Blazor diff match nodes between renders. A new node needs its own unused
    /// number, not a renumbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tab d-flex flex-column justify-end align-center");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex flex-column price");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex");
        builder.AddAttribute(8, ScopeAttribute);

        builder.OpenComponent<CytavanPlainText>(9);
        builder.AddComponentParameter(10, "Class", "currency-symbol");
        builder.AddComponentParameter(11, "Typo", Typo.h3);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(13, PricingModel.CurrencySymbol);
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(14, "\r\n            ");

        builder.OpenComponent<CytavanPlainText>(15);
        builder.AddComponentParameter(16, "Class", "monster");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(18, "b");
            content.AddAttribute(19, ScopeAttribute);
            content.AddContent(20, PricingModel.MonthlyPrice);
            content.CloseElement();
        }));
        builder.CloseComponent();

        // Closes the inner flex row, leaving the per-month label under the symbol and price in the
        // price column.
        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n        ");

        builder.OpenComponent<CytavanPlainText>(22);
        builder.AddComponentParameter(23, "Class", "per-month");
        builder.AddComponentParameter(24, "Typo", Typo.h3);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
        {
            // The cast takes the localized text from the LocalizedString the indexer returns.
            content.AddContent(26, (string)_localizer["pricing_overview_span_per_month_star"]);
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(27, "\r\n    ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "kleingedrucktes");
        builder.AddAttribute(30, ScopeAttribute);

        builder.OpenComponent<MudText>(31);
        builder.AddComponentParameter(32, "Class", "kleingedrucktes__text mb-2");
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(34, new MarkupString(PricingModel.BillingCycleWording));
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(35, "\r\n    ");

        builder.OpenComponent<CytavanButton>(36);
        builder.AddComponentParameter(37, "Text", (string)_localizer["premium_btn"]);
        builder.AddComponentParameter(38, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(39, "FullWidth", true);
        builder.AddComponentParameter(40, "Width", "100%");
        builder.AddComponentParameter(41, "IsClient", true);
        builder.AddComponentParameter(42, "IconClass", "shopping-cart-icon");
        builder.AddComponentParameter(43, "Variant", Variant.Filled);
        builder.AddComponentParameter(44, "Color", Color.Primary);
        builder.AddComponentParameter(45, "Class", "next-step-btn");
        // Uses the link chosen in OnParametersSet, which always runs before this render.
        builder.AddComponentParameter(46, "Href", _btnUrl);
        builder.AddComponentParameter(47, "DivStyle", "width:100%;");
        builder.CloseComponent();

        // Closes the outer tab div opened at sequence 0.
        builder.CloseElement();
    }
}
