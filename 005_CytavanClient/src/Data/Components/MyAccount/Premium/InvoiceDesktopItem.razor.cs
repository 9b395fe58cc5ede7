/*
 * Renders one invoice as a desktop row of date, name, optional start–end period, price and a
 * document link, followed by one extra row for each of its refunds. The render tree is built
 * directly with RenderTreeBuilder, and each text cell is a CytavanPlainText component given a CSS
 * class and a ChildContent fragment. Clicking the document link of the invoice or of any refund
 * raises OnDocumentIconClicked with that specific InvoiceDto, so the parent decides what to do
 * with it. Text labels come from the PremiumTab localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Helpers;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Data.Components.MyAccount.Premium;

public class InvoiceDesktopItem : ComponentBase
{
	/// <summary>
	/// Added to every element this component emits and also written literally inside the
	/// AddMarkupContent strings below, so a change here must be made in those strings as well.
	/// </summary>
	private const string ScopeAttribute = "b-y8t2syjc6l";

	[Parameter]
	public InvoiceDto Invoice { get; init; } = new();

	[Inject]
	private IStringLocalizer<PremiumTab> _localizer { get; set; } = default!;

	[Parameter]
	public EventCallback<InvoiceDto> OnDocumentIconClicked { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Sequence numbers are fixed literals so Blazor's diffing can match frames between
		// renders; keep them constant and in source order when editing.
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "paid-membership-desktop paid-membership-desktop-container");
		builder.AddAttribute(2, ScopeAttribute);

		builder.OpenComponent<CytavanPlainText>(3);
		builder.AddComponentParameter(4, "Class", "paid-membership-desktop-container__date");
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
		{
			content.AddContent(6, Invoice.Date.ToShortDateString());
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(7, "\r\n\r\n    ");

		builder.OpenComponent<CytavanPlainText>(8);
		builder.AddComponentParameter(9, "Class", "paid-membership-desktop-container__description");
		builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenElement(11, "b");
			content.AddAttribute(12, ScopeAttribute);
			// The localized fallback is used only when Name is null; an empty string is shown as
			// is.
			content.AddContent(13, Invoice.Name ?? _localizer["invoice_pdf_goodwill_word"].Value);
			content.CloseElement();
		}));
		builder.CloseComponent();

		// A period is shown only when both dates are present, e.g. a missing EndDate takes the
		// else branch even if StartDate is set.
		if (Invoice.StartDate.HasValue && Invoice.EndDate.HasValue)
		{
			builder.OpenComponent<CytavanPlainText>(14);
			builder.AddComponentParameter(15, "Class", "paid-membership-desktop-container__timeframe");
			builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
			{
				content.AddContent(17, Invoice.StartDate.Value.ToShortDateString());
				content.AddContent(18, " - ");
				content.AddContent(19, Invoice.EndDate.Value.ToShortDateString());
			}));
			builder.CloseComponent();
		}
		else
		{
			// Still adds a timeframe component, with no content, so every row has the same
			// sequence of components.
			builder.OpenComponent<CytavanPlainText>(20);
			builder.AddComponentParameter(21, "Class", "paid-membership-desktop-container__timeframe");
			builder.CloseComponent();
		}

		builder.OpenComponent<CytavanPlainText>(22);
		builder.AddComponentParameter(23, "Class", "paid-membership-desktop-container__price");
		builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenElement(25, "b");
			content.AddAttribute(26, ScopeAttribute);
			content.AddContent(27, Invoice.CurrencySymbol);
			content.AddContent(28, " ");
			content.AddContent(29, PriceDisplayHelper.PriceIntToString(Invoice.Price, Invoice.CurrencyDecimals));
			content.CloseElement();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(30, "\r\n\r\n    ");

		builder.OpenElement(31, "a");
		builder.AddAttribute(32, "class", "paid-membership-desktop-container__invoice-reference");
		// The lambda reads Invoice when clicked, so the callback receives whatever invoice the
		// component holds at that moment.
		builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDocumentIconClicked.InvokeAsync(Invoice)));
		builder.AddAttribute(34, ScopeAttribute);
		builder.AddMarkupContent(35, "<div class=\"invoice-icon\" b-y8t2syjc6l></div>");
		builder.CloseElement();

		// Closes the main row; the refund rows that follow are its siblings, not children.
		builder.CloseElement();

		// A null or empty Refunds list adds nothing after the main row.
		if (Invoice.Refunds != null && Invoice.Refunds.Count > 0)
		{
			foreach (InvoiceDto refund in Invoice.Refunds)
			{
				builder.OpenElement(36, "div");
				builder.AddAttribute(37, "class", "paid-membership-desktop paid-membership-desktop-container-refunds");
				builder.AddAttribute(38, ScopeAttribute);
				builder.AddMarkupContent(39, "<div class=\"paid-membership-desktop-container-refunds__left\" b-y8t2syjc6l><div class=\"paid-membership-desktop-container-refunds__left__content\" b-y8t2syjc6l></div>\r\n                <div class=\"paid-membership-desktop-container-refunds__left__bg\" b-y8t2syjc6l></div></div>\r\n\r\n            ");

				builder.OpenElement(40, "div");
				builder.AddAttribute(41, "class", "paid-membership-desktop-container-refunds__right");
				builder.AddAttribute(42, ScopeAttribute);

				builder.OpenComponent<CytavanPlainText>(43);
				builder.AddComponentParameter(44, "Class", "paid-membership-desktop-container-refunds__right__description");
				builder.AddAttribute(45, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenElement(46, "b");
					content.AddAttribute(47, ScopeAttribute);
					// Every refund row shows the same localized label; the refund's own Name is
					// not used.
					content.AddContent(48, _localizer["premium_refunded_payment_name"].Value);
					content.CloseElement();
				}));
				builder.CloseComponent();
				builder.AddMarkupContent(49, "\r\n\r\n                ");

				builder.OpenComponent<CytavanPlainText>(50);
				builder.AddComponentParameter(51, "Class", "paid-membership-desktop-container-refunds__right__date");
				builder.AddAttribute(52, "ChildContent", (RenderFragment)(content =>
				{
					content.AddContent(53, refund.Date.ToShortDateString());
				}));
				builder.CloseComponent();
				builder.AddMarkupContent(54, "\r\n\r\n                ");

				builder.OpenElement(55, "a");
				builder.AddAttribute(56, "class", "paid-membership-desktop-container-refunds__right__invoice-reference");
				// The foreach variable is a fresh variable on each pass, so each link's lambda
				// reports its own refund rather than the last one.
				builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDocumentIconClicked.InvokeAsync(refund)));
				builder.AddAttribute(58, ScopeAttribute);
				builder.AddMarkupContent(59, "<div class=\"invoice-icon\" b-y8t2syjc6l></div>");
				builder.CloseElement();

				builder.CloseElement();
				// Each refund row ends with its own end div, added after its right-hand block is
				// closed.
				builder.AddMarkupContent(60, "\r\n\r\n            <div class=\"paid-membership-desktop-container-refunds__end\" b-y8t2syjc6l></div>");
				builder.CloseElement();
			}
		}
	}
}
