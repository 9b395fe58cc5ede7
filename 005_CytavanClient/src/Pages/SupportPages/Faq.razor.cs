/*
 * Renders the authorised support page at /support with a title, a help box, links, two FAQ
 * accordions, a contact section and a video overlay, all built by hand in BuildRenderTree instead
 * of from Razor markup. OnInitializedAsync reads every localized string once, sorts the FAQ keys
 * into header and content lists, and fixes the culture code that the help-center links use.
 * BuildRenderTree then calls the Render helpers in page order, and each helper uses its own fixed
 * range of sequence numbers. The thumbnail opens the overlay through a reference captured at
 * render time, and the overlay's buttons replay the video through JavaScript or start the client
 * tour.
 */
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Services;
using Cytavan.FrontendComponents.Components;
using System.Globalization;

namespace Cytavan.Client.Pages.SupportPages;

[Route("/support")]
[Authorize]
public partial class Faq : ComponentBase {

	/// <summary>
	/// Added as a valueless attribute to every element this component renders itself, so that CSS
	/// scoped by that attribute matches them.
	/// </summary>
	private const string ScopeId = "b-f64ie84dzs";
	private const string HelpCenterUrl = "https://helpdesk.example/hc/";
	private const string NewTicketRoute = "/support/new-ticket";

	/// <summary>
	/// Read once, when the component is created, from the UI culture of that moment. It is appended
	/// to HelpCenterUrl in RenderLinks and RenderNeedHelp.
	/// </summary>
	private string _cultureString = CultureInfo.CurrentUICulture.Name;

	[Inject]
	private IStringLocalizer _localizer { get; init; }

	[Inject]
	private ClientTourService _tourService { get; init; }

	[Inject]
	private IJSRuntime _js { get; init; }

	[Inject]
	private NavigationManager _navManager { get; init; }

	/// <summary>
	/// Set by the reference capture in RenderHowToOverlay after a render, so it stays null until
	/// the first render has finished.
	/// </summary>
	private CytavanOverlay _howToOverlay;

	/// <summary>
	/// Filled in OnInitializedAsync and passed unchanged to FaqAccordion. RenderAccordions skips a
	/// section while its header list is null or empty.
	/// </summary>
	private List<LocalizedString> _howToHeaderTexts;
	private List<LocalizedString> _howToContentTexts;
	private List<LocalizedString> _featureHeaderTexts;
	private List<LocalizedString> _featureContentTexts;
	protected override async Task OnInitializedAsync() {
		await base.OnInitializedAsync();

		// A bare "en" in any letter case becomes "en-001", so the help-center link ends in
		// "en-001". Longer names such as "en-US" fail the comparison and are kept as they are.
		if (_cultureString?.ToLower() == "en") {
			_cultureString += "-001";
		}

		// All strings are loaded once and filtered in memory. A key is sorted only by its prefix
		// and by the substrings "_header_" and "_content_", so a key that contains neither is
		// dropped, and one that contains both lands in both lists.
		List<LocalizedString> localizedStrings = _localizer.GetAllStrings().ToList();
		// For example, "client_faq_how_to_header_1" goes to _howToHeaderTexts, and
		// "client_faq_how_to_content_1" goes to _howToContentTexts.
		List<LocalizedString> howToStrings = localizedStrings.Where(x => x.Name.StartsWith("client_faq_how_to_")).ToList();

		_howToHeaderTexts = howToStrings.Where(x => x.Name.Contains("_header_")).ToList();
		_howToContentTexts = howToStrings.Where(x => x.Name.Contains("_content_")).ToList();

		List<LocalizedString> featuresStrings = localizedStrings.Where(x => x.Name.StartsWith("client_faq_features_")).ToList();

		_featureHeaderTexts = featuresStrings.Where(x => x.Name.Contains("_header_")).ToList();
		_featureContentTexts = featuresStrings.Where(x => x.Name.Contains("_content_")).ToList();
	}

	/// <summary>
	/// Runs the tour service with this component's JS runtime first. Only after that does it force
	/// a full reload of /home rather than an in-app navigation.
	/// </summary>
	private async Task StartTour() {
		await _tourService.StartClientTourAsync(_js);
		_navManager.NavigateTo("/home", true);
	}

	private async Task ReplayBtnClicked() {
		// "how-to-video" must match the id given to the video element in RenderHowToOverlay,
		// because the JavaScript function receives only that id.
		await _js.InvokeVoidAsync("PlayPause", "how-to-video");
	}

	/// <summary>
	/// Sequence numbers 0–5 belong to this method. Each helper it calls uses the block that
	/// follows, and the whitespace markup between the calls takes the number just after the
	/// previous block. Changing a helper's numbers therefore means checking its neighbours.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder) {
		builder.OpenComponent<MauiPageTitle>(0);
		builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["support_faq_header_text"]}");
		builder.CloseComponent();
		builder.AddMarkupContent(2, "\r\n\r\n");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "support-container");
		// Writes the scope attribute on the outer container, which every section below sits
		// inside.
		builder.AddAttribute(5, ScopeId);

		RenderHeader(builder);
		builder.AddMarkupContent(27, "\r\n\r\n    ");
		RenderSubtitle(builder);
		builder.AddMarkupContent(33, "\r\n\r\n    ");
		RenderHelpBox(builder);
		builder.AddMarkupContent(67, "\r\n    ");
		RenderLinks(builder);
		builder.AddMarkupContent(112, "\r\n    ");
		RenderAccordions(builder);
		builder.AddMarkupContent(145, "\r\n\r\n    ");
		RenderNeedHelp(builder);
		builder.AddMarkupContent(182, "\r\n\r\n\r\n    ");
		// Rendered last and inside the container, so the reference it captures already exists when
		// the user clicks the thumbnail.
		RenderHowToOverlay(builder);

		builder.CloseElement();
	}

	/// <summary>
	/// Uses sequences 6–26. RenderNewTicketButton takes 18 through 26, which is why the next number
	/// used in BuildRenderTree is 27.
	/// </summary>
	private void RenderHeader(RenderTreeBuilder builder) {
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "d-flex flex-row justify-space-between mb-4");
		builder.AddAttribute(8, ScopeId);

		builder.OpenComponent<CytavanPlainText>(9);
		builder.AddComponentParameter(10, "Typo", Typo.h2);
		builder.AddComponentParameter(11, "Class", "support-container__page-title");
		builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
			content.AddContent(13, (string)_localizer["supportoverview_assistance_text"])));
		builder.CloseComponent();
		builder.AddMarkupContent(14, "\r\n\r\n        ");

		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "class", "d-flex flex-row align-center");
		builder.AddAttribute(17, ScopeId);
		// The "desktop-item" class is passed in here, while RenderNeedHelp passes the same name
		// with a trailing space. Both reach the button's Class parameter as given.
		RenderNewTicketButton(builder, 18, "desktop-item");
		builder.CloseElement();

		builder.CloseElement();
	}

	private void RenderSubtitle(RenderTreeBuilder builder) {
		builder.OpenComponent<CytavanPlainText>(28);
		builder.AddComponentParameter(29, "Typo", Typo.h3);
		builder.AddComponentParameter(30, "Class", "support-container__subtitle");
		builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
			content.AddContent(32, new MarkupString((string)_localizer["supportoverview_percentage_satisfied_text"]))));
		builder.CloseComponent();
	}

	/// <summary>
	/// Lays out two half-width grid items that link to /support itself and to /support/tickets. The
	/// labels come from RenderBold at 51–53 and 64–66.
	/// </summary>
	private void RenderHelpBox(RenderTreeBuilder builder) {
		builder.OpenComponent<MudPaper>(34);
		builder.AddComponentParameter(35, "Elevation", 0);
		builder.AddComponentParameter(36, "Class", "pa-2 support-container__support-help-box");
		builder.AddAttribute(37, "ChildContent", (RenderFragment)(paper => {
			paper.OpenComponent<MudGrid>(38);
			paper.AddComponentParameter(39, "Spacing", 1);
			paper.AddAttribute(40, "ChildContent", (RenderFragment)(grid => {
				grid.OpenComponent<MudItem>(41);
				grid.AddComponentParameter(42, "xs", 6);
				grid.AddAttribute(43, "ChildContent", (RenderFragment)(item => {
					item.OpenElement(44, "a");
					item.AddAttribute(45, "href", "/support");
					item.AddAttribute(46, ScopeId);
					item.OpenComponent<CytavanPlainText>(47);
					item.AddComponentParameter(48, "Typo", Typo.inherit);
					item.AddComponentParameter(49, "Class", "support-container__support-help-box__first-child");
					// RenderBold takes sequences 51, 52 and 53, so the grid's next number is 54.
					item.AddAttribute(50, "ChildContent", (RenderFragment)(text => RenderBold(text, 51, "support_faq_lbl_text")));
					item.CloseComponent();
					item.CloseElement();
				}));
				grid.CloseComponent();
				grid.AddMarkupContent(54, "\r\n            ");

				grid.OpenComponent<MudItem>(55);
				grid.AddComponentParameter(56, "xs", 6);
				grid.AddAttribute(57, "ChildContent", (RenderFragment)(item => {
					item.OpenElement(58, "a");
					item.AddAttribute(59, "href", "/support/tickets");
					item.AddAttribute(60, ScopeId);
					item.OpenComponent<CytavanPlainText>(61);
					item.AddComponentParameter(62, "Typo", Typo.inherit);
					item.AddAttribute(63, "ChildContent", (RenderFragment)(text => RenderBold(text, 64, "support_header_text")));
					item.CloseComponent();
					item.CloseElement();
				}));
				grid.CloseComponent();
			}));
			paper.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void RenderLinks(RenderTreeBuilder builder) {
		builder.OpenComponent<MudPaper>(68);
		builder.AddComponentParameter(69, "Elevation", 0);
		builder.AddComponentParameter(70, "Class", "support-container__links");
		builder.AddAttribute(71, "ChildContent", (RenderFragment)(paper => {
			paper.OpenComponent<MudStack>(72);
			paper.AddComponentParameter(73, "Row", true);
			paper.AddComponentParameter(74, "Spacing", 15);
			paper.AddComponentParameter(75, "Class", "pa-6");
			paper.AddComponentParameter(76, "Justify", (Justify?)Justify.SpaceEvenly);
			paper.AddAttribute(77, "ChildContent", (RenderFragment)(row => {
				row.OpenComponent<MudStack>(78);
				row.AddComponentParameter(79, "Class", "support-container__links__link thumbnail");
				row.AddAttribute(80, "ChildContent", (RenderFragment)(link => {
					link.OpenElement(81, "img");
					link.AddAttribute(82, "src", "/images/faq/video-thumbnail.webp");
					link.AddAttribute(83, "width", "306");
					link.AddAttribute(84, "height", "170");
					// The handler reads _howToOverlay only when the image is clicked. By then the
					// overlay has rendered and its reference has been captured.
					link.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await _howToOverlay.OpenAsync()));
					link.AddAttribute(86, ScopeId);
					link.CloseElement();
					link.AddMarkupContent(87, "\r\n                ");
					link.OpenComponent<CytavanPlainText>(88);
					link.AddComponentParameter(89, "Typo", Typo.inherit);
					link.AddAttribute(90, "ChildContent", (RenderFragment)(text =>
						text.AddContent(91, (string)_localizer["client_faq_video_subtitle"])));
					link.CloseComponent();
				}));
				row.CloseComponent();
				row.AddMarkupContent(92, "\r\n\r\n\r\n            ");

				row.OpenComponent<MudStack>(93);
				row.AddComponentParameter(94, "Class", "support-container__links__link ");
				row.AddAttribute(95, "ChildContent", (RenderFragment)(link => {
					link.OpenElement(96, "a");
					link.AddAttribute(97, "class", "image-box help-center");
					// With "en" as the UI culture, this produces HelpCenterUrl + "en-001". The
					// link opens in a new tab.
					link.AddAttribute(98, "href", HelpCenterUrl + _cultureString);
					link.AddAttribute(99, "target", "_blank");
					link.AddAttribute(100, ScopeId);
					link.OpenComponent<MudText>(101);
					link.AddComponentParameter(102, "Typo", Typo.h3);
					// RenderBold uses 104–106, which leaves 107 for the whitespace that follows.
					link.AddAttribute(103, "ChildContent", (RenderFragment)(text => RenderBold(text, 104, "client_faq_help_center_title")));
					link.CloseComponent();
					link.CloseElement();
					link.AddMarkupContent(107, "\r\n                ");
					link.OpenComponent<CytavanPlainText>(108);
					link.AddComponentParameter(109, "Typo", Typo.inherit);
					link.AddAttribute(110, "ChildContent", (RenderFragment)(text =>
						text.AddContent(111, (string)_localizer["client_faq_help_center_subtitle"])));
					link.CloseComponent();
				}));
				row.CloseComponent();
			}));
			paper.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Each section is emitted only when its header list exists and has entries, so an empty
	/// resource set renders an empty paper. The null check also covers a render that happens before
	/// OnInitializedAsync has filled the lists.
	/// </summary>
	private void RenderAccordions(RenderTreeBuilder builder) {
		builder.OpenComponent<MudPaper>(113);
		builder.AddComponentParameter(114, "Class", "mt-8 faq-accordions");
		builder.AddComponentParameter(115, "Elevation", 0);
		builder.AddAttribute(116, "ChildContent", (RenderFragment)(paper => {
			if (_howToHeaderTexts != null && _howToHeaderTexts.Count > 0) {
				paper.OpenComponent<MudText>(117);
				paper.AddComponentParameter(118, "Class", "mb-4");
				paper.AddComponentParameter(119, "Color", Color.Primary);
				paper.AddComponentParameter(120, "Typo", Typo.h3);
				paper.AddAttribute(121, "ChildContent", (RenderFragment)(text => RenderBold(text, 122, "client_faq_how_to_title")));
				paper.CloseComponent();
				paper.AddMarkupContent(125, "\r\n            ");
				paper.OpenComponent<FaqAccordion>(126);
				// The key prefix and the two lists go to FaqAccordion together. The picture path
				// is passed as an unformatted format string, so its {0} and {1} placeholders are
				// not filled in here.
				paper.AddComponentParameter(127, "AccordionStringConstant", "client_faq_how_to_");
				paper.AddComponentParameter(128, "HeaderText", _howToHeaderTexts);
				paper.AddComponentParameter(129, "ContentText", _howToContentTexts);
				paper.AddComponentParameter(130, "AccordionPicturePathConstant", "https://cdn.example/faq/{0}/client_faq_how_to_pic_{1}.webp?v=1");
				paper.CloseComponent();
			}
			if (_featureHeaderTexts != null && _featureHeaderTexts.Count > 0) {
				paper.OpenComponent<MudText>(131);
				paper.AddComponentParameter(132, "Class", "mt-6 mb-0");
				paper.AddComponentParameter(133, "Color", Color.Primary);
				paper.AddComponentParameter(134, "Typo", Typo.h3);
				paper.AddAttribute(135, "ChildContent", (RenderFragment)(text => RenderBold(text, 136, "client_faq_features_title")));
				paper.CloseComponent();
				paper.AddMarkupContent(139, "\r\n            ");
				// This section repeats the how-to block with the features lists and prefix, using
				// sequences 131–144.
				paper.OpenComponent<FaqAccordion>(140);
				paper.AddComponentParameter(141, "AccordionStringConstant", "client_faq_features_");
				paper.AddComponentParameter(142, "HeaderText", _featureHeaderTexts);
				paper.AddComponentParameter(143, "ContentText", _featureContentTexts);
				paper.AddComponentParameter(144, "AccordionPicturePathConstant", "https://cdn.example/faq/{0}/client_faq_features_pic_{1}.webp?v=1");
				paper.CloseComponent();
			}
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Uses 146–181. The help-center button repeats the link from RenderLinks, and the new-ticket
	/// button takes 173–181, so the gap markup in BuildRenderTree starts at 182.
	/// </summary>
	private void RenderNeedHelp(RenderTreeBuilder builder) {
		builder.OpenComponent<MudPaper>(146);
		builder.AddComponentParameter(147, "Elevation", 0);
		builder.AddAttribute(148, "ChildContent", (RenderFragment)(paper => {
			paper.OpenComponent<MudStack>(149);
			paper.AddComponentParameter(150, "Class", "need-help pa-6 mt-10");
			paper.AddComponentParameter(151, "Justify", (Justify?)Justify.Center);
			paper.AddComponentParameter(152, "AlignItems", (AlignItems?)AlignItems.Center);
			paper.AddAttribute(153, "ChildContent", (RenderFragment)(stack => {
				stack.OpenComponent<MudText>(154);
				stack.AddComponentParameter(155, "Class", "mb-6");
				stack.AddComponentParameter(156, "Typo", Typo.h3);
				stack.AddAttribute(157, "ChildContent", (RenderFragment)(text => RenderBold(text, 158, "client_faq_need_help_txt")));
				stack.CloseComponent();
				stack.AddMarkupContent(161, "\r\n            ");

				stack.OpenComponent<MudStack>(162);
				stack.AddComponentParameter(163, "Row", true);
				stack.AddComponentParameter(164, "Spacing", 10);
				stack.AddAttribute(165, "ChildContent", (RenderFragment)(buttons => {
					buttons.OpenComponent<CytavanButton>(166);
					buttons.AddComponentParameter(167, "Text", (string)_localizer["client_faq_help_center_title"]);
					buttons.AddComponentParameter(168, "TextColor", "var(--tertiary-btn-color)");
					buttons.AddComponentParameter(169, "Variant", Variant.Outlined);
					buttons.AddComponentParameter(170, "Href", HelpCenterUrl + _cultureString);
					buttons.AddComponentParameter(171, "Target", "_blank");
					buttons.CloseComponent();
					buttons.AddMarkupContent(172, "\r\n\r\n                ");
					RenderNewTicketButton(buttons, 173, "desktop-item ");
				}));
				stack.CloseComponent();
			}));
			paper.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// The overlay's body is a nested fragment. The component reference is captured at 218, after
	/// the body and the overlay buttons' range of 206–216.
	/// </summary>
	private void RenderHowToOverlay(RenderTreeBuilder builder) {
		builder.OpenComponent<CytavanOverlay>(183);
		builder.AddComponentParameter(184, "EnableCloseButton", true);
		builder.AddComponentParameter(185, "Class", "default-overlay");
		builder.AddAttribute(186, "Body", (RenderFragment)(body => {
			body.OpenComponent<MudStack>(187);
			body.AddAttribute(188, "ChildContent", (RenderFragment)(stack => {
				stack.OpenElement(189, "video");
				stack.AddAttribute(190, "id", "how-to-video");
				stack.AddAttribute(191, "height", "470");
				stack.AddAttribute(192, "width", "835");
				// "controls" and "autoplay" are added without values, so they render as boolean
				// HTML attributes. The video therefore starts playing whenever the overlay renders
				// its body.
				stack.AddAttribute(193, "controls");
				stack.AddAttribute(194, "autoplay");
				stack.AddAttribute(195, ScopeId);
				stack.OpenElement(196, "source");
				// The video's address comes from the resource "client_faq_video_link", so each
				// culture can point to its own file.
				stack.AddAttribute(197, "src", (string)_localizer["client_faq_video_link"]);
				stack.AddAttribute(198, "type", "video/mp4");
				stack.AddAttribute(199, ScopeId);
				stack.CloseElement();
				stack.CloseElement();
				stack.AddMarkupContent(200, "\r\n                ");

				stack.OpenComponent<MudStack>(201);
				stack.AddComponentParameter(202, "Row", true);
				stack.AddComponentParameter(203, "Spacing", 4);
				stack.AddComponentParameter(204, "Justify", (Justify?)Justify.Center);
				// The method group is wrapped as a RenderFragment. RenderOverlayButtons therefore
				// writes into the fragment's builder, with its own sequences 206–216.
				stack.AddAttribute(205, "ChildContent", new RenderFragment(RenderOverlayButtons));
				stack.CloseComponent();
			}));
			body.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(218, value => _howToOverlay = (CytavanOverlay)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// The how-to video's buttons: replay the video, or start the client tour on the home page.
	/// </summary>
	private void RenderOverlayButtons(RenderTreeBuilder builder) {
		// Both OnClick callbacks are created with this component as the receiver, so after each
		// handler finishes, this component is re-rendered.
		builder.OpenComponent<CytavanButton>(206);
		builder.AddComponentParameter(207, "Text", (string)_localizer["client_faq_video_replay_btn"]);
		builder.AddComponentParameter(208, "TextColor", "var(--tertiary-btn-color)");
		builder.AddComponentParameter(209, "Variant", Variant.Outlined);
		builder.AddComponentParameter(210, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReplayBtnClicked));
		builder.CloseComponent();
		builder.OpenComponent<CytavanButton>(211);
		builder.AddComponentParameter(212, "Text", (string)_localizer["client_tour_start_btn"]);
		builder.AddComponentParameter(213, "TextColor", "var(--primary-btn-color)");
		builder.AddComponentParameter(214, "Color", Color.Primary);
		builder.AddComponentParameter(215, "Variant", Variant.Filled);
		builder.AddComponentParameter(216, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, StartTour));
		builder.CloseComponent();
	}

	/// <summary>
	/// Reserves sequence through sequence + 8. A caller must leave nine numbers free, for example
	/// 18–26 in RenderHeader and 173–181 in RenderNeedHelp.
	/// </summary>
	private void RenderNewTicketButton(RenderTreeBuilder builder, int sequence, string cssClass) {
		builder.OpenComponent<CytavanButton>(sequence);
		builder.AddComponentParameter(sequence + 1, "Text", (string)_localizer["support_button_new_ticket_text"]);
		builder.AddComponentParameter(sequence + 2, "TextColor", "var(--primary-btn-color)");
		builder.AddComponentParameter(sequence + 3, "Color", Color.Primary);
		builder.AddComponentParameter(sequence + 4, "Variant", Variant.Filled);
		builder.AddComponentParameter(sequence + 5, "IsClient", true);
		builder.AddComponentParameter(sequence + 6, "IconClass", "plus-icon");
		builder.AddComponentParameter(sequence + 7, "Class", cssClass);
		builder.AddComponentParameter(sequence + 8, "Href", NewTicketRoute);
		builder.CloseComponent();
	}

	/// <summary>
	/// Reserves three numbers starting at sequence. It looks up the key at render time and adds the
	/// text through AddContent, so the text is encoded rather than read as markup, inside a "b"
	/// element that carries the scope attribute.
	/// </summary>
	private void RenderBold(RenderTreeBuilder builder, int sequence, string textKey) {
		builder.OpenElement(sequence, "b");
		builder.AddAttribute(sequence + 1, ScopeId);
		builder.AddContent(sequence + 2, (string)_localizer[textKey]);
		builder.CloseElement();
	}
}
