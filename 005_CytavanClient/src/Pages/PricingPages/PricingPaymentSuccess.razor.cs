/*
 * Renders the confirmation after a successful payment: title, logo, an animation that plays once,
 * two localized texts and one button that leads to /home. After the first render it asks the app's
 * authentication state provider to reload the current user, so the page appears without waiting
 * for that refresh. The layout repeats the failed and pending pages, apart from texts, CSS classes
 * and the single button.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using System;
using System.Threading.Tasks;

namespace Cytavan.Client.Pages.PricingPages
{
    [Authorize]
    [Route("/pricing/payment/success")]
    public class PricingPaymentSuccess : ComponentBase
    {
        const string ScopeId = "b-cpcwnxnhjo";

        [Inject] IStringLocalizer _localizer { get; init; } = null!;
        [Inject] NavigationManager _navigationManager { get; init; } = null!;
        [Inject] CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; } = null!;

        /// <summary>
        /// This is the only button's handler. NavigateTo without forceLoad moves within the app
        /// rather than reloading it.
        /// </summary>
        void NavigateToHome()
        {
            _navigationManager.NavigateTo("/home");
        }

        /// <summary>
        /// The base call comes first. The refresh then runs only when firstRender is true, so later
        /// renders do not reload the user again, including the one EventCallback triggers after a
        /// click. Any exception from the refresh comes out of this lifecycle method after the
        /// content is already shown.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // call for auth state update to ensure the user's payment info is update to date
                await _authenticationStateProvider.UpdateCurrentUser();
            }
        }

        /// <summary>
        /// Same hand-built structure as the other result pages. Sequence numbers are fixed per call
        /// site, and 34 to 42 belong to the one button, so any new frame needs an unused number
        /// rather than a renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "pricing-success-wrapper");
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
                    // With no loop attribute, the success animation plays once and stops on its
                    // last frame.
                    stack.AddMarkupContent(19, "<dotlottie-player src=\"/animations/pricing/success-animation.json\" background=\"Transparent\" speed=\"1\" class=\"success-animation\" direction=\"1\" mode=\"normal\" autoplay " + ScopeId + "></dotlottie-player>");

                    stack.OpenComponent<CytavanPlainText>(20);
                    stack.AddComponentParameter(21, "Class", "mb-2");
                    stack.AddComponentParameter(22, "Typo", Typo.body1);
                    stack.AddAttribute(23, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenElement(24, "b");
                        header.AddAttribute(25, ScopeId);
                        // The header is added as text inside a bold element that also carries the
                        // ScopeId attribute. Any markup in the translation therefore shows
                        // literally.
                        header.AddContent(26, _localizer["purchase_success_txt1"].Value);
                        header.CloseElement();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<CytavanPlainText>(28);
                    stack.AddComponentParameter(29, "Class", "pricing-success-text");
                    stack.AddComponentParameter(30, "Typo", Typo.inherit);
                    stack.AddAttribute(31, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(32, _localizer["purchase_success_txt2"].Value);
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<CytavanButton>(34);
                    stack.AddComponentParameter(35, "Text", _localizer["pricing_prepayment_index_link"].Value);
                    stack.AddComponentParameter(36, "TextColor", "var(--primary-btn-color)");
                    stack.AddComponentParameter(37, "FullWidth", true);
                    stack.AddComponentParameter(38, "ButtonType", ButtonType.Submit);
                    stack.AddComponentParameter(39, "Color", Color.Primary);
                    stack.AddComponentParameter(40, "Variant", Variant.Filled);
                    stack.AddComponentParameter(41, "Class", "mt-7");
                    // EventCallback with this as its receiver calls NavigateToHome and then lets
                    // this component re-render.
                    stack.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToHome));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
