/*
 * Shows a looping loading animation while it polls the payment service about the payment named in
 * the query string. When the payment is decided, it sends the user to the success page, the failed
 * page, or back to pricing with an error code. Each parameter set on this route starts a new
 * polling chain. VerifyPaymentAsync sends one check, and while the answer is undecided it waits a
 * second and calls itself again, up to 60 checks. The _polling number and the _disposed flag are
 * read after every await, so a chain that is outdated or whose page was left stops without
 * navigating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Payment;
using System;
using System.Threading.Tasks;

namespace Cytavan.Client.Pages.PricingPages
{
    [Authorize]
    [Route("/pricing/payment/pending")]
    public class PricingPaymentPending : ComponentBase, IDisposable
    {
        const string ScopeId = "b-s9mi8f10ct";

        [Inject] IStringLocalizer _localizer { get; init; } = null!;
        [Inject] NavigationManager _navigationManager { get; init; } = null!;
        [Inject] IPaymentService _paymentService { get; init; } = null!;

        /// <summary>
        /// These query values go into the verify request unchanged. Any value absent from the URL
        /// stays null.
        /// </summary>
        [Parameter, SupplyParameterFromQuery(Name = "ba_token")]
        public string? BaToken { get; init; }

        [Parameter, SupplyParameterFromQuery(Name = "token")]
        public string? Token { get; init; }

        [Parameter, SupplyParameterFromQuery(Name = "payment_intent")]
        public string? PaymentIntent { get; init; }

        /// <summary>
        /// Counts the checks left for the current chain. It is reset to 60 each time parameters are
        /// set. Older chains share it, but the _polling check stops them before they count again.
        /// </summary>
        int _maxRetries = 60;

        bool _disposed;

        // Numbers the polling loops; only the newest one goes on.
        int _polling;

        /// <summary>
        /// Blazor calls this when the component leaves the render tree. A running chain only sees
        /// the flag once its pending request or delay has finished.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>
        /// Awaiting the chain keeps this task open for the whole poll. ComponentBase still renders
        /// once the first await yields, so the pending view is already on screen. The path check
        /// ignores the query: for /pricing/payment/pending?token=abc the AbsolutePath is
        /// /pricing/payment/pending.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            _maxRetries = 60;
            await base.OnParametersSetAsync();
            // Leaving the page sets its query parameters once more, from the next address; only
            // this page's own address is verified.
            if (new Uri(_navigationManager.Uri).AbsolutePath.EndsWith("/pricing/payment/pending"))
                await VerifyPaymentAsync(true, ++_polling);
        }

        /// <summary>
        /// firstRequest is true only for the first check of a chain. Each retry passes false along
        /// with the same chain number.
        /// </summary>
        async Task VerifyPaymentAsync(bool firstRequest, int polling)
        {
            VerifyPaymentDto dto = new VerifyPaymentDto
            {
                FirstRequest = firstRequest,
                BaToken = BaToken,
                PaymentIntent = PaymentIntent,
                Token = Token
            };

            VerifyPaymentResponseDto response = await _paymentService.VerifyPaymentAsync(dto);

            // A reply that arrives after the page was left, or after a newer chain started, is
            // dropped here before any navigation.
            if (_disposed || polling != _polling)
            {
                return;
            }

            // An error code takes priority over any outcome. It is handed to the pricing page as
            // the ErrorCodeString query value.
            if (!string.IsNullOrEmpty(response.ErrorCode))
            {
                _navigationManager.NavigateTo("/pricing?ErrorCodeString=" + response.ErrorCode);
                return;
            }

            // Only an explicit false or true ends the poll. Any other value, such as null, falls
            // through to a retry.
            if (response.PaymentSuccessful == false)
            {
                _navigationManager.NavigateTo("/pricing/payment/failed");
                return;
            }

            if (response.PaymentSuccessful == true)
            {
                _navigationManager.NavigateTo("/pricing/payment/success");
                return;
            }

            // Worked count: starting from 60, each undecided reply subtracts one. The 60th
            // undecided reply reaches 0 and leads to the failed page, which makes 60 requests with
            // 59 one-second waits between them.
            _maxRetries--;

            if(_maxRetries <= 0)
            {
                _navigationManager.NavigateTo("/pricing/payment/failed");
                return;
            }

            await Task.Delay(1000);

            if (_disposed || polling != _polling)
            {
                return;
            }

            // Each retry adds one nested await, so the chain is at most 60 calls deep.
            await VerifyPaymentAsync(false, polling);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "pricing-pending-wrapper");
            builder.AddAttribute(5, ScopeId);

            builder.OpenComponent<MudImage>(6);
            builder.AddComponentParameter(7, "Width", (int?)60);
            builder.AddComponentParameter(8, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(10);
            builder.AddComponentParameter(11, "Class", "pricing-paper-wrapper rounded-lg");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(13);
                paper.AddComponentParameter(14, "Row", false);
                paper.AddComponentParameter(15, "Spacing", 0);
                paper.AddComponentParameter(16, "AlignItems", (AlignItems?)AlignItems.Center);
                paper.AddComponentParameter(17, "Justify", (Justify?)Justify.Center);
                paper.AddAttribute(18, "ChildContent", (RenderFragment)(stack =>
                {
                    // Unlike the other two result pages, this player has the loop attribute, so
                    // the animation repeats for as long as the poll runs.
                    stack.AddMarkupContent(19, "<dotlottie-player src=\"/animations/pricing/loading-animation.json\" background=\"Transparent\" speed=\"1\" class=\"pending-animation\" direction=\"1\" mode=\"normal\" loop autoplay " + ScopeId + "></dotlottie-player>");

                    stack.OpenComponent<CytavanPlainText>(20);
                    stack.AddComponentParameter(21, "Class", "mb-2");
                    stack.AddComponentParameter(22, "Typo", Typo.body1);
                    stack.AddAttribute(23, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenElement(24, "b");
                        header.AddAttribute(25, ScopeId);
                        header.AddContent(26, _localizer["pricing_pending_processing_header"].Value);
                        header.CloseElement();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<CytavanPlainText>(28);
                    stack.AddComponentParameter(29, "Typo", Typo.inherit);
                    stack.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(31, _localizer["pricing_pending_processing_text"].Value);
                    }));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
