/*
 * Renders one invoice as a desktop row of text cells: date, name, optional period and price, plus
 * a clickable document icon. After that row it adds one extra row for each refund attached to the
 * invoice. BuildRenderTree builds everything by hand from the Invoice parameter and the injected
 * localizer, and the component keeps no state of its own. The invoice row and every refund row
 * raise the same OnDocumentIconClicked callback, so the parent decides what a click does.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Helpers;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Data.Components.Settings.Profile;

public class InvoiceDesktopItem : ComponentBase
{
    /// <summary>
    /// Scope attribute added to every element rendered here. The same literal also appears inline
    /// in the markup strings below, so the two must be changed together.
    /// </summary>
    private const string CssScope = "b-g0ociqia44";

    // Property
    #region Parameter

    [Parameter]
    public InvoiceDto Invoice { get; init; } = new InvoiceDto();

    #endregion

    #region Injects
    [Inject]
    private IStringLocalizer<PremiumTab> _localizer { get; set; }

    #endregion

    #region Events

    [Parameter]
    public EventCallback<InvoiceDto> OnDocumentIconClicked { get; set; }

    #endregion

    #region Render

    /// <summary>
    /// The integers are sequence numbers that the diff uses to match frames between renders, so
    /// they must stay fixed literals. Reusing the same numbers on each pass of the refund loop is
    /// expected, because every pass builds the same shape.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "paid-membership-desktop paid-membership-desktop-container");
        builder.AddAttribute(2, CssScope);

        builder.OpenComponent<CytavanPlainText>(3);
        builder.AddComponentParameter(4, "Class", "paid-membership-desktop-container__date");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(dateBuilder => dateBuilder.AddContent(6, Invoice.Date.ToShortDateString())));
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\r\n\r\n    ");

        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Class", "paid-membership-desktop-container__description");
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(nameBuilder =>
        {
            nameBuilder.OpenElement(11, "b");
            nameBuilder.AddAttribute(12, CssScope);
            // Only a null Name falls back to the localized word. An empty string is kept and
            // renders an empty bold element.
            nameBuilder.AddContent(13, Invoice.Name ?? (string)_localizer["invoice_pdf_goodwill_word"]);
            nameBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // The period is shown only when both ends are set. If either is missing, the else branch
        // still renders an empty timeframe cell with the same class, so the row keeps its cell
        // count.
        if (Invoice.StartDate.HasValue && Invoice.EndDate.HasValue)
        {
            builder.OpenComponent<CytavanPlainText>(14);
            builder.AddComponentParameter(15, "Class", "paid-membership-desktop-container__timeframe");
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(timeframeBuilder =>
            {
                timeframeBuilder.AddContent(17, Invoice.StartDate.Value.ToShortDateString());
                timeframeBuilder.AddContent(18, " - ");
                timeframeBuilder.AddContent(19, Invoice.EndDate.Value.ToShortDateString());
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<CytavanPlainText>(20);
            builder.AddComponentParameter(21, "Class", "paid-membership-desktop-container__timeframe");
            builder.CloseComponent();
        }

        builder.OpenComponent<CytavanPlainText>(22);
        builder.AddComponentParameter(23, "Class", "paid-membership-desktop-container__price");
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(priceBuilder =>
        {
            priceBuilder.OpenElement(25, "b");
            priceBuilder.AddAttribute(26, CssScope);
            priceBuilder.AddContent(27, Invoice.CurrencySymbol);
            priceBuilder.AddContent(28, " ");
            // The symbol and one space are written before the amount, which PriceDisplayHelper
            // formats from Price and CurrencyDecimals.
            priceBuilder.AddContent(29, PriceDisplayHelper.PriceIntToString(Invoice.Price, Invoice.CurrencyDecimals));
            priceBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(30, "\r\n\r\n    ");

        builder.OpenElement(31, "a");
        builder.AddAttribute(32, "class", "paid-membership-desktop-container__invoice-reference");
        // Invoice is read when the click happens, not when the row was built. Passing this as
        // receiver re-renders the component after the handler runs.
        builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDocumentIconClicked.InvokeAsync(Invoice)));
        builder.AddAttribute(34, CssScope);
        builder.AddMarkupContent(35, "<div class=\"invoice-icon\" b-g0ociqia44></div>");
        builder.CloseElement();

        // Closes the invoice row. The refund rows below are its siblings, so the component can
        // emit several root elements.
        builder.CloseElement();

        // The null check is what guards the loop. An empty list just adds nothing.
        if (Invoice.Refunds != null && Invoice.Refunds.Count > 0)
        {
            foreach (var refund in Invoice.Refunds)
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "paid-membership-desktop paid-membership-desktop-container-refunds");
                builder.AddAttribute(38, CssScope);
                builder.AddMarkupContent(39, "<div class=\"paid-membership-desktop-container-refunds__left\" b-g0ociqia44><div class=\"paid-membership-desktop-container-refunds__left__content\" b-g0ociqia44></div>\r\n                <div class=\"paid-membership-desktop-container-refunds__left__bg\" b-g0ociqia44></div></div>\r\n\r\n            ");

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "paid-membership-desktop-container-refunds__right");
                builder.AddAttribute(42, CssScope);

                builder.OpenComponent<CytavanPlainText>(43);
                builder.AddComponentParameter(44, "Class", "paid-membership-desktop-container-refunds__right__description");
                builder.AddComponentParameter(45, "ChildContent", (RenderFragment)(descriptionBuilder =>
                {
                    descriptionBuilder.OpenElement(46, "b");
                    descriptionBuilder.AddAttribute(47, CssScope);
                    descriptionBuilder.AddContent(48, (string)_localizer["premium_refunded_payment_name"]);
                    descriptionBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(49, "\r\n\r\n                ");

                builder.OpenComponent<CytavanPlainText>(50);
                builder.AddComponentParameter(51, "Class", "paid-membership-desktop-container-refunds__right__date");
                builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(refundDateBuilder => refundDateBuilder.AddContent(53, refund.Date.ToShortDateString())));
                builder.CloseComponent();
                builder.AddMarkupContent(54, "\r\n\r\n                ");

                builder.OpenElement(55, "a");
                builder.AddAttribute(56, "class", "paid-membership-desktop-container-refunds__right__invoice-reference");
                // The foreach variable is new on each pass, so each row's handler passes its own
                // refund, not the last one.
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDocumentIconClicked.InvokeAsync(refund)));
                builder.AddAttribute(58, CssScope);
                builder.AddMarkupContent(59, "<div class=\"invoice-icon\" b-g0ociqia44></div>");
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n\r\n            <div class=\"paid-membership-desktop-container-refunds__end\" b-g0ociqia44></div>");
                builder.CloseElement();
            }
        }
    }

    #endregion
}
