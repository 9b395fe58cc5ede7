/*
 * Shows the pricing overview at /pricing and, when the query string carries an error code, a
 * payment error overlay on top of it. Each parameter set loads the pricing overview and the user's
 * premium overview concurrently. It then passes the pricing data and the active membership to
 * ClientPricingOverview. The overlay is rendered only while ErrorCodeString is non-empty, and its
 * instance is captured during render so that OnParametersSetAsync and the button handlers can open
 * and close it. Every handler clears ErrorCodeString first, which removes the overlay markup on
 * the next render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Pricing;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.Payment;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.PricingPages;

[Authorize]
[Route("/pricing")]
public class Pricing : ComponentBase
{
	/// <summary>
	/// These are exact error code values compared against ErrorCodeString. Any other non-empty code
	/// falls through to the generic error text.
	/// </summary>
	private const string BannedFromPurchaseError = "PaymentSystemError.BannedFromPurchase";
	private const string HasOpenDisputeError = "PaymentSystemError.HasOpenDispute";

	[Inject]
	private IStringLocalizer _localizer { get; init; } = default!;

	[Inject]
	private NavigationManager _navigationManager { get; init; } = default!;

	[Inject]
	private IPaymentService _paymentService { get; init; } = default!;

	[Inject]
	private IAccountClientService _accountClientService { get; init; } = default!;

	/// <summary>
	/// Filled from the query string, so a URL such as
	/// /pricing?ErrorCodeString=PaymentSystemError.HasOpenDispute brings the page up with the
	/// dispute message.
	/// </summary>
	[Parameter, SupplyParameterFromQuery]
	public string? ErrorCodeString { get; set; }

	private PricingOverviewDto _pricingOverview;
	private ActiveMembershipDto? _activeMembership;

	/// <summary>
	/// Assigned only by the reference capture in BuildRenderTree, so it stays null until the
	/// overlay has been rendered at least once.
	/// </summary>
	private CytavanOverlay? _paymentErrorOverlay;

	protected override async Task OnParametersSetAsync()
	{
		await base.OnParametersSetAsync();

        // Both requests start before either is awaited, so they run concurrently. WhenAll throws
        // if either fails, and the awaits after it only unwrap results that are already complete.
        var pricingOverviewTask = _paymentService.GetPricingOverviewAsync();
        var premiumOverviewTask = _accountClientService.GetPremiumOverviewAsync();
        await Task.WhenAll(pricingOverviewTask, premiumOverviewTask);

        _pricingOverview =  await pricingOverviewTask;
        // Only the membership part of the premium overview is kept. It may be null, and
        // ClientPricingOverview receives it as is.
        _activeMembership = (await premiumOverviewTask).ActiveMembership;
		
        // Opening requires _paymentErrorOverlay to already hold the instance captured during an
        // earlier render of the overlay.
        if (!string.IsNullOrEmpty(ErrorCodeString))
            await _paymentErrorOverlay!.OpenAsync();
	}

    //// Button clicks ////

    private async void ClosePaymentErrorOverlay()
    {
        // Clearing the code before closing means the next render skips the overlay block entirely,
        // rather than leaving a closed overlay in the tree.
        ErrorCodeString = null;
        await _paymentErrorOverlay!.CloseAsync();
    }

    private void OnOpenTicketClick()
    {
	    // Cleared so the overlay is not rebuilt before the user is navigated to the new-ticket
	    // page.
	    ErrorCodeString = null;
	    _navigationManager.NavigateTo("/support/new-ticket");
    }

    private async void OnOkClick()
    {
	    ErrorCodeString = null;
	    await _paymentErrorOverlay!.CloseAsync();
    }

    //// Layout ////

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenComponent<ClientPricingOverview>(2);
        builder.AddComponentParameter(3, "PricingOverview", _pricingOverview);
        builder.AddComponentParameter(4, "ActiveMembership", _activeMembership);
        builder.CloseComponent();

        // Without an error code, only the title and the pricing overview are rendered and no
        // overlay exists.
        if (string.IsNullOrEmpty(ErrorCodeString))
            return;

        builder.OpenElement(5, "div");
        builder.OpenComponent<CytavanOverlay>(6);
        builder.AddComponentParameter(7, "EnableCloseButton", false);
        builder.AddComponentParameter(8, "Class", "default-overlay");
        builder.AddComponentParameter(9, "Body", (RenderFragment)BuildPaymentErrorBody);
        // Stores the rendered overlay instance so that code outside the render tree can call
        // OpenAsync and CloseAsync on it.
        builder.AddComponentReferenceCapture(10, overlay => _paymentErrorOverlay = (CytavanOverlay)overlay);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildPaymentErrorBody(RenderTreeBuilder body)
    {
        string header;
        string text;

        // Example: PaymentSystemError.BannedFromPurchase gives the banned header and two localized
        // lines joined by <br/>. An unknown code such as Foo gives the default header and message
        // keyed by ErrorConstants.
        if (ErrorCodeString == BannedFromPurchaseError)
        {
            header = _localizer["modal_banned_from_paying_header"];
            text = $"{_localizer["modal_banned_from_paying_text_1"]}<br/>{_localizer["modal_banned_from_paying_text_2"]}";
        }
        else if (ErrorCodeString == HasOpenDisputeError)
        {
            header = _localizer["modal_has_open_disputes_header"];
            text = _localizer["modal_has_open_disputes_text_1"] + "<br/>" + _localizer["modal_has_open_disputes_text_2"];
        }
        else
        {
            header = _localizer[ErrorConstants.DefaultErrorHeader];
            text = _localizer[ErrorConstants.DefaultError];
        }

        body.OpenElement(0, "div");
        body.AddAttribute(1, "class", "d-flex align-center justify-center");
        body.OpenComponent<CytavanPlainText>(2);
        body.AddComponentParameter(3, "Typo", Typo.h3);
        body.AddComponentParameter(4, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(5, "b");
            title.AddContent(6, header);
            title.CloseElement();
        }));
        body.CloseComponent();
        body.CloseElement();

        body.OpenElement(7, "div");
        body.AddAttribute(8, "class", "d-flex justify-center mt-10");
        // Wrapped in MarkupString so the <br/> separators render as line breaks. As a result, the
        // localized texts are inserted as raw markup rather than encoded.
        body.AddContent(9, new MarkupString(text));
        body.CloseElement();

        // Both known codes get a single filled button that only closes the overlay, labelled with
        // the banned-from-paying key even for disputes. The early return skips the two-button row.
        if (ErrorCodeString == BannedFromPurchaseError || ErrorCodeString == HasOpenDisputeError)
        {
            body.OpenComponent<CytavanButton>(10);
            body.AddComponentParameter(11, "Text", _localizer["modal_banned_from_paying_btn"].Value);
            body.AddComponentParameter(12, "TextColor", "var(--primary-btn-color)");
            body.AddComponentParameter(13, "Variant", Variant.Filled);
            body.AddComponentParameter(14, "Color", Color.Primary);
            body.AddComponentParameter(15, "Class", "mt-6");
            body.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePaymentErrorOverlay));
            body.CloseComponent();
            return;
        }

        // Generic errors offer a row with two buttons: an outlined one leading to a new support
        // ticket and a filled OK button that closes the overlay.
        body.OpenComponent<MudStack>(17);
        body.AddComponentParameter(18, "Row", true);
        body.AddComponentParameter(19, "AlignItems", (AlignItems?)AlignItems.Center);
        body.AddComponentParameter(20, "Justify", (Justify?)Justify.Center);
        body.AddComponentParameter(21, "ChildContent", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<CytavanButton>(22);
            buttons.AddComponentParameter(23, "TextColor", "var(--tertiary-btn-color)");
            buttons.AddComponentParameter(24, "Variant", Variant.Outlined);
            buttons.AddComponentParameter(25, "Class", "mt-7");
            buttons.AddComponentParameter(26, "FullWidth", true);
            buttons.AddComponentParameter(27, "Text", _localizer["open_ticket_button_txt"].Value);
            buttons.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenTicketClick));
            buttons.CloseComponent();

            buttons.AddMarkupContent(29, " ");

            buttons.OpenComponent<CytavanButton>(30);
            buttons.AddComponentParameter(31, "Text", _localizer["general_ok_button_text"].Value);
            buttons.AddComponentParameter(32, "TextColor", "var(--primary-btn-color)");
            buttons.AddComponentParameter(33, "FullWidth", true);
            buttons.AddComponentParameter(34, "Width", "");
            buttons.AddComponentParameter(35, "ButtonType", ButtonType.Submit);
            buttons.AddComponentParameter(36, "Color", Color.Primary);
            buttons.AddComponentParameter(37, "Variant", Variant.Filled);
            buttons.AddComponentParameter(38, "Class", "mt-7");
            buttons.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOkClick));
            buttons.CloseComponent();
        }));
        body.CloseComponent();
    }
}
