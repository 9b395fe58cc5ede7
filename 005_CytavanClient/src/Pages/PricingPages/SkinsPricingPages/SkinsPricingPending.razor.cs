/*
 * Shows a waiting page for a skin purchase and polls the payment service until the outcome is
 * known, then sends the user to a success, failure or settings page. OnParametersSetAsync rebuilds
 * the breadcrumbs and, only when the current address is this page's route, starts a numbered
 * polling loop. VerifyPaymentAsync then calls itself about once a second while the result stays
 * undecided. The shared _polling counter and the _disposed flag let an outdated or abandoned loop
 * stop after any await, and a retry budget caps how long polling lasts.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Authorize]
[Route("/pricing/skins/pending")]
public class SkinsPricingPending : ComponentBase, IDisposable
{
    /// <summary>
    /// Scope attribute added to this page's own elements, including the raw animation markup, so
    /// the page's isolated CSS rules match them.
    /// </summary>
    private const string ScopeAttribute = "b-gewyc95oqc";

    [Inject]
    private IPaymentService? _paymentService { get; init; }

    [Inject]
    private NavigationManager? _navigationManager { get; init; }

    [Inject]
    private IStringLocalizer? _localizer { get; init; }

    /// <summary>
    /// Read from the query string and copied unchanged into every verification request of a loop.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "token")]
    public string? Token { get; init; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "payment_intent")]
    public string? PaymentIntent { get; init; }

    /// <summary>
    /// Each entry pairs a breadcrumb with a flag; only the last entry's flag is true.
    /// </summary>
    private List<(BreadcrumbItem, bool)> _breadcrumbs = new();

    /// <summary>
    /// Counted down once per undecided result, so 60 allows at most 60 verification calls before
    /// giving up.
    /// </summary>
    private int _maxRetries = 60;

    /// <summary>
    /// Read after every await so a loop still running when the component goes away does not
    /// navigate.
    /// </summary>
    private bool _disposed;

    // Numbers the polling loops; only the newest one goes on.
    private int _polling;

    /// <summary>
    /// Only raises the flag; a call or delay already in progress still finishes, and the check that
    /// follows ends the loop.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
    }

    protected override async Task OnParametersSetAsync()
    {
        _maxRetries = 60; // Reset retries for every new payment pending page call

        await base.OnParametersSetAsync();

        _breadcrumbs = new()
        {
            (new BreadcrumbItem(_localizer!["purchase_skin_success_bredcrumb1"], null, disabled: true), false),
            (new BreadcrumbItem(_localizer!["purchase_success_bredcrumb2"], null, disabled: true), false),
            (new BreadcrumbItem(_localizer!["purchase_success_bredcrumb3"], null, disabled: true), false),
            (new BreadcrumbItem(_localizer!["purchase_success_bredcrumb4"], null, disabled: true), true)
        };

        // The page renders before polling ends, and a failed call reaches the renderer. Leaving
        // the page sets its query parameters once more, from the next address; only this page's
        // own address is verified.
        if (new Uri(_navigationManager!.Uri).AbsolutePath.EndsWith("/pricing/skins/pending"))
            await VerifyPaymentAsync(firstRequest: true, ++_polling);
    }

    /// <summary>
    /// Sends one verification request; firstRequest is true only on the call from
    /// OnParametersSetAsync, and polling is this loop's number, compared with _polling to detect a
    /// newer loop.
    /// </summary>
    private async Task VerifyPaymentAsync(bool firstRequest, int polling)
    {
        VerifyPaymentDto verifyPaymentDto = new()
        {
            FirstRequest = firstRequest,
            BaToken = null,
            PaymentIntent = PaymentIntent,
            Token = Token
        };

        VerifyPaymentResponseDto result = await _paymentService!.VerifySkinPaymentAsync(verifyPaymentDto);

        // Drops the result without navigating when the page is gone or a newer loop has started.
        // For example, loop 1 is awaiting, parameters are set again and _polling becomes 2, so
        // loop 1 returns here.
        if (_disposed || polling != _polling)
        {
            return;
        }

        if (!string.IsNullOrEmpty(result.ErrorCode))
        {
            // A non-empty error code takes priority over the success flag and is handed to the
            // settings URL for the skin tab.
            string url = ClientConstants.GetApplicationSettingsUrl("skin-tab", result.ErrorCode);

            _navigationManager!.NavigateTo(url, forceLoad: false, replace: false);
            return;
        }

        // Compared with == so that a null value, neither true nor false, falls through to the
        // retry path.
        if (result.PaymentSuccessful == false)
        {
            _navigationManager!.NavigateTo("/pricing/skins/failed", forceLoad: false, replace: false);
            return;
        }

        if (result.PaymentSuccessful == true)
        {
            _navigationManager!.NavigateTo("/pricing/skins/success", forceLoad: false, replace: false);
            return;
        }

        // Wait one second and call again

        _maxRetries--;

        // Starting at 60, the 60th undecided result brings the count to 0 and goes to the failure
        // page.
        if (_maxRetries <= 0)
        {
            _navigationManager!.NavigateTo("/pricing/skins/failed", forceLoad: false, replace: false);
            return;
        }

        // The delay has no cancellation, so the check that follows is what stops the loop after
        // disposal or a newer start.
        await Task.Delay(1000);

        if (_disposed || polling != _polling)
        {
            return;
        }

        // Each step awaits the next, so the task from OnParametersSetAsync completes only when
        // this loop ends.
        await VerifyPaymentAsync(firstRequest: false, polling);
    }

    /// <summary>
    /// Sequence numbers are fixed literals so re-renders match the same frames; only the localized
    /// text and the breadcrumbs change between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer!["layout_pricing_lbl"]} - {_localizer!["cytavan_lbl"]}");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "pricing-pending-wrapper");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenComponent<MudImage>(6);
        builder.AddComponentParameter(7, "Width", (int?)60);
        builder.AddComponentParameter(8, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n    ");

        builder.OpenComponent<CytavanBreadcrumbs>(10);
        builder.AddComponentParameter(11, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(12, "Breadcrumbs", _breadcrumbs);
        builder.AddComponentParameter(13, "IsClient", true);
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n    ");

        builder.OpenComponent<MudPaper>(15);
        builder.AddComponentParameter(16, "Class", "pricing-paper-wrapper rounded-lg");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudStack>(18);
            paperBuilder.AddComponentParameter(19, "Row", false);
            paperBuilder.AddComponentParameter(20, "Spacing", 0);
            paperBuilder.AddComponentParameter(21, "AlignItems", (AlignItems?)AlignItems.Center);
            paperBuilder.AddComponentParameter(22, "Justify", (Justify?)Justify.Center);
            paperBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.AddMarkupContent(24,
                    "<dotlottie-player src=\"/animations/pricing/loading-animation.json\" background=\"Transparent\" speed=\"1\" class=\"pending-animation\" direction=\"1\" mode=\"normal\" loop autoplay "
                    + ScopeAttribute + "></dotlottie-player>\r\n            ");

                stackBuilder.OpenComponent<CytavanPlainText>(25);
                stackBuilder.AddComponentParameter(26, "Class", "mb-2");
                stackBuilder.AddComponentParameter(27, "Typo", Typo.body1);
                stackBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(29, "b");
                    headerBuilder.AddAttribute(30, ScopeAttribute);
                    // .Value takes the localized string, and AddContent adds it as encoded text
                    // rather than markup.
                    headerBuilder.AddContent(31, _localizer!["pricing_pending_processing_header"].Value);
                    headerBuilder.CloseElement();
                }));
                stackBuilder.CloseComponent();
                stackBuilder.AddMarkupContent(32, "\r\n            ");

                stackBuilder.OpenComponent<CytavanPlainText>(33);
                stackBuilder.AddComponentParameter(34, "Typo", Typo.inherit);
                stackBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(36, _localizer!["pricing_pending_processing_text"].Value);
                }));
                stackBuilder.CloseComponent();
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
