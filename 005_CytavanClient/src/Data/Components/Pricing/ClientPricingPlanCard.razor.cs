/*
 * Renders one pricing plan as a clickable button card for a Blazor parent that supplies the plan,
 * the display flags and the localized text. Clicking the card passes the plan back through
 * Selected. The parent decides which card is selected or current. The flags pick the top badge,
 * total or monthly price, and the optional save and single-purchase badges. Each element carries
 * the scope attribute so the component's isolated styles match it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Data.Components.Pricing;

public class ClientPricingPlanCard : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute on every element so scoped CSS rules apply. The literal
    /// markup near the end repeats this value, so the two must change together.
    /// </summary>
    private const string CssScope = "b-9unnmq9ay5";

    /// <summary>
    /// Must be set by the parent. If it is null, CardClass and the render throw on first access.
    /// </summary>
    [Parameter, EditorRequired]
    public PricingOverviewMembershipModel Plan { get; set; } = null!;

    [Parameter]
    public bool IsSelected { get; set; }

    [Parameter]
    public bool IsCurrentPlan { get; set; }

    [Parameter]
    public bool ShowTotalPrice { get; set; }

    [Parameter]
    public bool IsSinglePurchaseOption { get; set; }

    [Parameter]
    public EventCallback<PricingOverviewMembershipModel> Selected { get; set; }

    [Parameter]
    public string BestValueText { get; set; } = string.Empty;

    [Parameter]
    public string CurrentPlanText { get; set; } = string.Empty;

    [Parameter]
    public string PerMonthText { get; set; } = string.Empty;

    [Parameter]
    public string SaveText { get; set; } = string.Empty;

    [Parameter]
    public string SinglePurchaseBadgeText { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true. The save badge still needs a positive SavePercentage to show.
    /// </summary>
    [Parameter]
    public bool ShowSaveBadge { get; set; } = true;

    /// <summary>
    /// Builds the modifier list from the flags. For example, a 30-day best-value plan that is
    /// selected gives "client-pricing-plan-card client-pricing-plan-card--30-days is-selected
    /// client-pricing-plan-card--best-value".
    /// </summary>
    private string CardClass =>
        $"client-pricing-plan-card client-pricing-plan-card--{Plan.DurationDays}-days{(IsSelected ? " is-selected" : string.Empty)}{(IsCurrentPlan ? " is-current-plan" : string.Empty)}{(Plan.IsBestValue ? " client-pricing-plan-card--best-value" : string.Empty)}{(IsSinglePurchaseOption ? " client-pricing-plan-card--single-purchase" : string.Empty)}";

    /// <summary>
    /// Hands the whole plan model to the parent. With no handler bound, the callback completes
    /// without doing anything.
    /// </summary>
    private Task OnCardSelected() => Selected.InvokeAsync(Plan);

    /// <summary>
    /// Every frame has a fixed sequence number, and each branch uses its own numbers. This lets
    /// Blazor's diff match elements between renders, so numbers must stay unique and stable when
    /// editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", CardClass);
        // Always renders an explicit "true" or "false", so assistive tech reads the card as a
        // toggle.
        builder.AddAttribute(3, "aria-pressed", IsSelected ? "true" : "false");
        // A null value makes Blazor omit the attribute, so only the current plan gets
        // aria-current.
        builder.AddAttribute(4, "aria-current", IsCurrentPlan ? "true" : null);
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCardSelected));
        builder.AddAttribute(6, CssScope);

        // Only one top badge shows: the current-plan label wins over best value, even when both
        // apply.
        if (IsCurrentPlan)
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "client-pricing-plan-card__current-plan");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, CurrentPlanText);
            builder.CloseElement();
        }
        else if (Plan.IsBestValue)
        {
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "client-pricing-plan-card__best-value");
            builder.AddAttribute(13, CssScope);
            builder.AddContent(14, BestValueText);
            builder.CloseElement();
        }

        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "client-pricing-plan-card__duration");
        builder.AddAttribute(17, CssScope);
        builder.AddContent(18, Plan.DurationText);
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n\r\n    ");

        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "client-pricing-plan-card__price");
        builder.AddAttribute(22, CssScope);
        // Both branches render the same currency span. They differ only in showing TotalPrice,
        // with an extra total modifier class, or MonthlyPrice.
        if (ShowTotalPrice)
        {
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "client-pricing-plan-card__currency");
            builder.AddAttribute(25, CssScope);
            builder.AddContent(26, Plan.CurrencySymbol);
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n            ");
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "client-pricing-plan-card__amount client-pricing-plan-card__amount--total");
            builder.AddAttribute(30, CssScope);
            builder.AddContent(31, Plan.TotalPrice);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "client-pricing-plan-card__currency");
            builder.AddAttribute(34, CssScope);
            builder.AddContent(35, Plan.CurrencySymbol);
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n            ");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "client-pricing-plan-card__amount");
            builder.AddAttribute(39, CssScope);
            builder.AddContent(40, Plan.MonthlyPrice);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n\r\n    ");

        builder.OpenElement(42, "span");
        builder.AddAttribute(43, "class", "client-pricing-plan-card__period");
        builder.AddAttribute(44, CssScope);
        builder.AddContent(45, PerMonthText);
        builder.CloseElement();

        // The badge shows the caller's SaveText, not the percentage itself. A zero or negative
        // SavePercentage hides it.
        if (ShowSaveBadge && Plan.SavePercentage > 0)
        {
            builder.OpenElement(46, "span");
            builder.AddAttribute(47, "class", "client-pricing-plan-card__saving");
            builder.AddAttribute(48, CssScope);
            builder.AddContent(49, SaveText);
            builder.CloseElement();
        }

        // Reuses the saving badge class, so it looks the same. It can appear next to the save
        // badge.
        if (IsSinglePurchaseOption)
        {
            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "client-pricing-plan-card__saving");
            builder.AddAttribute(52, CssScope);
            builder.AddContent(53, SinglePurchaseBadgeText);
            builder.CloseElement();
        }

        // Static decorative radio indicator, hidden from assistive tech. Selection styling comes
        // from the is-selected class on the button.
        builder.AddMarkupContent(54, "<span class=\"client-pricing-plan-card__radio\" aria-hidden=\"true\" b-9unnmq9ay5><span class=\"client-pricing-plan-card__radio-dot\" b-9unnmq9ay5></span></span>");
        builder.CloseElement();
    }
}
