/*
 * Renders a FAQ as MudBlazor expansion panels, where only one panel can be open at a time, built
 * from localized header and content strings. When the component initializes, the language count is
 * fetched once from the account service and later fills placeholders in certain answers. Each
 * index from 1 to the header count gets a header and a content entry, looked up by names built
 * from AccordionStringConstant. Each index also gets an image path, localized with the current UI
 * culture name and the index. Content is emitted as raw markup, so localized strings may carry
 * HTML.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components;

public class FaqAccordion : ComponentBase
{
	/// <summary>
	/// Prefix for resource names: index N matches entries named prefix + "header_N" and prefix +
	/// "content_N".
	/// </summary>
	[Parameter]
	public string AccordionStringConstant { get; init; } = string.Empty;

	/// <summary>
	/// Resource key whose localized value is formatted with the culture name and the item index to
	/// produce each picture path.
	/// </summary>
	[Parameter]
	public string AccordionPicturePathConstant { get; init; } = string.Empty;

	[Parameter]
	public List<LocalizedString> HeaderText { get; set; } = [];

	[Parameter]
	public List<LocalizedString> ContentText { get; set; } = [];

	[Inject]
	private IStringLocalizer _localizer { get; init; } = null!;

	[Inject]
	private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; } = null!;

	private int _languagesCount { get; set; }

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		var languages = await _accountBasicInfoClientService.GetLanguagesAsync();
		// A null language list counts as zero.
		_languagesCount = languages?.Count ?? 0;
	}

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", "faq");
		__builder.AddAttribute(2, "b-i2x7kok0r7");
		__builder.OpenElement(3, "div");
		__builder.AddAttribute(4, "class", "__accordions");
		__builder.AddAttribute(5, "b-i2x7kok0r7");
		__builder.OpenComponent<MudExpansionPanels>(6);
		__builder.AddComponentParameter(7, "MultiExpansion", false);
		__builder.AddComponentParameter(8, "Elevation", 0);
		__builder.AddComponentParameter(9, "Dense", true);
		__builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder2 =>
		{
			// The header count alone drives the loop. With 12 headers, i runs 1 to 12, and an
			// index with no matching content entry gets an empty body.
			foreach (var i in Enumerable.Range(1, HeaderText.Count()))
			{
				var headerText = HeaderText.FirstOrDefault(at => at.Name == $"{AccordionStringConstant}header_{i}");
				var contentText = ContentText.FirstOrDefault(at => at.Name == $"{AccordionStringConstant}content_{i}");
				var imgPath = _localizer[AccordionPicturePathConstant, CultureInfo.CurrentUICulture.Name, i];

				if (contentText is not null)
				{
					// Answers 5 and 10 fill a format placeholder with the language count, and
					// answer 6 fills it with the localized invite link. The new LocalizedString
					// keeps the original name and lookup metadata.
					if (i is 5 or 10)
					{
						contentText = new LocalizedString(contentText.Name, string.Format(contentText, _languagesCount), contentText.ResourceNotFound, contentText.SearchedLocation);
					}
					else if (i is 6)
					{
						contentText = new LocalizedString(contentText.Name, string.Format(contentText, _localizer["discord_invite_link"]), contentText.ResourceNotFound, contentText.SearchedLocation);
					}
				}

				__builder2.OpenComponent<MudExpansionPanel>(11);
				__builder2.AddComponentParameter(12, "Icon", "expansion-panel-expand-icon");
				__builder2.AddAttribute(13, "TitleContent", (RenderFragment)(__builder3 =>
				{
					__builder3.OpenElement(14, "div");
					__builder3.AddAttribute(15, "b-i2x7kok0r7");
					__builder3.OpenComponent<CytavanPlainText>(16);
					__builder3.AddComponentParameter(17, "Typo", Typo.body2);
					__builder3.AddAttribute(18, "ChildContent", (RenderFragment)(__builder4 =>
					{
						__builder4.AddContent(19, (string?)headerText);
					}));
					__builder3.CloseComponent();
					__builder3.CloseElement();
				}));
				__builder2.AddAttribute(20, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.OpenComponent<MudStack>(21);
					__builder3.AddComponentParameter(22, "Spacing", 6);
					__builder3.AddComponentParameter(23, "Row", true);
					__builder3.AddAttribute(24, "ChildContent", (RenderFragment)(__builder4 =>
					{
						// Items 9 and 12 render no picture when their localized path contains the
						// given marker text; every other item always renders one.
						if (i != 9 || !imgPath.Value.Contains("client_faq_how_to_pic_"))
						{
							if (i != 12 || !imgPath.Value.Contains("client_faq_features_pic_"))
							{
								__builder4.OpenElement(25, "div");
								__builder4.AddAttribute(26, "class", "picture");
								__builder4.AddAttribute(27, "b-i2x7kok0r7");
								__builder4.OpenComponent<MudImage>(28);
								__builder4.AddComponentParameter(29, "Src", (string)imgPath);
								__builder4.AddComponentParameter(30, "ObjectFit", ObjectFit.Contain);
								__builder4.CloseComponent();
								__builder4.CloseElement();
							}
						}
						__builder4.OpenElement(31, "div");
						__builder4.AddAttribute(32, "class", "text");
						__builder4.AddAttribute(33, "b-i2x7kok0r7");
						__builder4.OpenComponent<CytavanPlainText>(34);
						__builder4.AddComponentParameter(35, "Typo", Typo.inherit);
						__builder4.AddAttribute(36, "ChildContent", (RenderFragment)(__builder5 =>
						{
							// A MarkupString is not HTML-encoded, so tags in the resource or in
							// the inserted link render as HTML, and absent content renders as an
							// empty string.
							__builder5.AddContent(37, new MarkupString(contentText != null ? (string)contentText : string.Empty));
						}));
						__builder4.CloseComponent();
						__builder4.CloseElement();
					}));
					__builder3.CloseComponent();
				}));
				__builder2.CloseComponent();
			}
		}));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();
	}
}
