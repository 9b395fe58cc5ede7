/*
 * Shows signed-in users the bank transfer details for a prepayment, which arrive as JSON in the
 * route segment. OnParametersSetAsync parses that segment into the stored DTO. If parsing fails or
 * yields null, it redirects to the pricing page with the default error code. BuildRenderTree
 * builds the markup by hand as a title, a logo and a paper card, whose content is composed of
 * nested render fragments. Small static helpers emit the text blocks, line breaks and detail
 * columns, and nothing is rendered until the DTO is set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.Payment;
using System.Text.Json;

namespace Cytavan.Client.Pages.PricingPages
{	
	[Authorize]
	[Route("/pricing/prepayment/{SerializedBankDetails}")]
	public class PricingPrepayment : ComponentBase
	{
		/// <summary>
		/// Added as a valueless attribute to each plain HTML element built here (the wrapper div,
		/// the bold header and the line breaks), so those elements carry this scope marker.
		/// </summary>
		private const string CssScope = "b-onpfalnvd7";

		/// <summary>
		/// Header labels and BuildDetailValues form two side-by-side columns that line up row by
		/// row, so the order and count here must match the five value rows added there.
		/// </summary>
		private static readonly string[] DetailHeaderKeys =
		{
			"pricing_prepayment_th_2",
			"pricing_prepayment_th_3",
			"pricing_prepayment_th_4",
			"pricing_prepayment_th_5",
			"pricing_prepayment_th_6"
		};

		[Inject] private IStringLocalizer _localizer { get; init; }
		[Inject] private NavigationManager _navigationManager { get; init; }

		[Parameter] public string SerializedBankDetails { get; set; }

		private BankTransferDto _bankTransferDto { get; set; }

		protected async override Task OnParametersSetAsync()
		{
			await base.OnParametersSetAsync();
			BankTransferDto bankDetails = null;
			try
			{
				// Malformed JSON throws JsonException, which is swallowed here, while the literal
				// text "null" deserializes to null; both cases end at the redirect below.
				bankDetails = JsonSerializer.Deserialize<BankTransferDto>(SerializedBankDetails);
			}
			catch (JsonException)
			{
			}

			if(bankDetails is null)
			{
				// The redirect returns before assigning, so on a first visit the DTO stays null
				// and BuildRenderTree emits nothing.
				_navigationManager.NavigateTo($"/pricing?ErrorCodeString={ErrorConstants.DefaultError}");
				return;
			}
		
			_bankTransferDto = bankDetails;
		}

		private void NavigateToHome()
		{
			_navigationManager.NavigateTo("/home");
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Covers the render before a valid DTO has been stored, including the render that
			// follows a redirect.
			if (_bankTransferDto is null)
			{
				return;
			}

			builder.OpenComponent<MauiPageTitle>(0);
			builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
			builder.CloseComponent();

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "pricing-prepayment-wrapper");
			builder.AddAttribute(4, CssScope);

			builder.OpenComponent<MudImage>(5);
			builder.AddComponentParameter(6, "Width", (int?)60);
			builder.AddComponentParameter(7, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
			builder.CloseComponent();

			builder.OpenComponent<MudPaper>(8);
			builder.AddComponentParameter(9, "Class", "pricing-paper-wrapper rounded-lg");
			// The content fragment runs when MudPaper renders it and gets its own builder, so
			// sequence numbers inside BuildPaperContent start again at 0.
			builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildPaperContent);
			builder.CloseComponent();

			builder.CloseElement();
		}

		private void BuildPaperContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudStack>(0);
			builder.AddComponentParameter(1, "Row", false);
			builder.AddComponentParameter(2, "Spacing", 0);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildStackContent);
			builder.CloseComponent();
		}

		private void BuildStackContent(RenderTreeBuilder builder)
		{
			// Sequence numbers step by 10 because AddPlainText uses sequence through sequence+3
			// and AddLineBreak uses sequence+1, so the blocks never overlap.
			AddPlainText(builder, 0, "pricing-prepayment-header-text", headerBuilder =>
			{
				headerBuilder.OpenElement(0, "b");
				headerBuilder.AddAttribute(1, CssScope);
				headerBuilder.AddContent(2, (string)_localizer["pricing_prepayment_h1"]);
				headerBuilder.CloseElement();
			});
			AddLineBreak(builder, 10);
			// MarkupString makes Blazor insert the localized text as raw HTML; a plain string, as
			// used for text_3, would be HTML-encoded.
			AddPlainText(builder, 20, null, textBuilder =>
				textBuilder.AddContent(0, new MarkupString(_localizer["pricing_prepayment_text_1"])));

			builder.OpenComponent<MudStack>(30);
			builder.AddComponentParameter(31, "Row", true);
			builder.AddComponentParameter(32, "Spacing", 0);
			builder.AddComponentParameter(33, "Class", "py-8");
			builder.AddAttribute(34, "ChildContent", (RenderFragment)(detailsBuilder =>
			{
				AddDetailColumn(detailsBuilder, 0, AlignItems.End, BuildDetailHeaders);
				AddDetailColumn(detailsBuilder, 10, AlignItems.Start, BuildDetailValues);
			}));
			builder.CloseComponent();

			AddPlainText(builder, 40, null, textBuilder =>
				textBuilder.AddContent(0, new MarkupString(_localizer["pricing_prepayment_text_2"])));
			AddLineBreak(builder, 50);
			AddPlainText(builder, 60, null, textBuilder =>
				textBuilder.AddContent(0, (string)_localizer["pricing_prepayment_text_3"]));
			AddLineBreak(builder, 70);

			builder.OpenComponent<CytavanButton>(80);
			builder.AddComponentParameter(81, "TextColor", "var(--tertiary-btn-color)");
			builder.AddComponentParameter(82, "Variant", Variant.Outlined);
			builder.AddComponentParameter(83, "Class", "mt-4");
			builder.AddComponentParameter(84, "Width", "fit-content");
			builder.AddComponentParameter(85, "FullWidth", false);
			builder.AddComponentParameter(86, "Text", (string)_localizer["pricing_prepayment_index_link"]);
			builder.AddComponentParameter(87, "Disabled", false);
			// Because the callback is created with this component as its receiver, the page
			// re-renders after NavigateToHome runs.
			builder.AddComponentParameter(88, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToHome));
			builder.CloseComponent();
		}

		private void BuildDetailHeaders(RenderTreeBuilder builder)
		{
			foreach (var key in DetailHeaderKeys)
			{
				// Every header reuses sequence 0, which is valid for siblings emitted in a loop.
				// Each foreach iteration has its own key variable, so each lambda captures its own
				// label.
				AddPlainText(builder, 0, "pricing-bank-detail-header", headerBuilder =>
					headerBuilder.AddContent(0, (string)_localizer[key]));
			}
		}

		private void BuildDetailValues(RenderTreeBuilder builder)
		{
			AddPlainText(builder, 0, "pl-3", valueBuilder => valueBuilder.AddContent(0, _bankTransferDto.AccountHolderName));
			AddPlainText(builder, 10, "pl-3", valueBuilder => valueBuilder.AddContent(0, _bankTransferDto.IBAN));
			AddPlainText(builder, 20, "pl-3", valueBuilder => valueBuilder.AddContent(0, _bankTransferDto.BIC));
			AddPlainText(builder, 30, "pl-3", valueBuilder => valueBuilder.AddContent(0, _bankTransferDto.Reference));
			AddPlainText(builder, 40, "pl-3", valueBuilder =>
			{
				// The amount is divided by 100 after a cast to decimal so the fraction is kept.
				// For example, 12345 becomes 123.45 and is formatted with "N2" under the current
				// culture, then followed by a space and the currency code.
				valueBuilder.AddContent(0, ((decimal)_bankTransferDto.AmountRemaining / 100).ToString("N2"));
				valueBuilder.AddContent(1, " ");
				valueBuilder.AddContent(2, _bankTransferDto.Currency);
			});
		}

		/// <summary>
		/// Emits one vertical MudStack using sequence through sequence+4, which is why callers
		/// space columns 10 apart.
		/// </summary>
		private static void AddDetailColumn(RenderTreeBuilder builder, int sequence, AlignItems alignItems, RenderFragment content)
		{
			builder.OpenComponent<MudStack>(sequence);
			builder.AddComponentParameter(sequence + 1, "Row", false);
			builder.AddComponentParameter(sequence + 2, "AlignItems", (AlignItems?)alignItems);
			builder.AddComponentParameter(sequence + 3, "Spacing", 1);
			builder.AddAttribute(sequence + 4, "ChildContent", content);
			builder.CloseComponent();
		}

		private static void AddPlainText(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
		{
			builder.OpenComponent<CytavanPlainText>(sequence);
			builder.AddComponentParameter(sequence + 1, "Typo", Typo.inherit);
			// When cssClass is null, no Class parameter is passed and the component keeps its own
			// default. Skipping sequence+2 is allowed because sequence numbers only need to
			// increase.
			if (cssClass is not null)
			{
				builder.AddComponentParameter(sequence + 2, "Class", cssClass);
			}
			builder.AddAttribute(sequence + 3, "ChildContent", content);
			builder.CloseComponent();
		}

		private static void AddLineBreak(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenElement(sequence, "br");
			builder.AddAttribute(sequence + 1, CssScope);
			builder.CloseElement();
		}
	}
}
