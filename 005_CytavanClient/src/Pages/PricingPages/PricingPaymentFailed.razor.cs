/*
 * Renders the page for a payment that did not go through: the window title, a logo, an animation
 * that plays once, a localized header and message, and two buttons. The page keeps no state and
 * loads no data. All of its text comes from the injected localizer at render time. Each of the two
 * click handlers only navigates: one opens the new support ticket form, and the other returns to
 * the pricing page.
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

namespace Cytavan.Client.Pages.PricingPages
{
    [Authorize]
    [Route("/pricing/payment/failed")]
    public class PricingPaymentFailed : ComponentBase
    {
        /// <summary>
        /// This is the name of an attribute with no value. It is set on the wrapper div, the bold
        /// header and the raw player markup. Child components such as MudImage, MudPaper and the
        /// buttons are not given it.
        /// </summary>
        const string ScopeId = "b-bxqkxwrekz";

        /// <summary>
        /// Injected before the first render, which is why the null! initializer is enough. Every
        /// visible text, including the window title, is looked up by key through it.
        /// </summary>
        [Inject] IStringLocalizer _localizer { get; init; } = null!;
        [Inject] NavigationManager _navigationManager { get; init; } = null!;

        void OnOpenTicketClick()
        {
            _navigationManager.NavigateTo("/support/new-ticket");
        }

        void OnTryAgainClick()
        {
            _navigationManager.NavigateTo("/pricing");
        }

        /// <summary>
        /// Builds the markup by hand. Each sequence number is a fixed constant tied to its call
        /// site, and Blazor's diff matches frames between renders by these numbers. Gaps such as 2,
        /// 9 or 27 are harmless, but reusing or reordering numbers makes the diff compare unrelated
        /// frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            // The title reads as the pricing label, a hyphen and the app label. For a key with no
            // translation the localizer returns the key itself, giving "layout_pricing_lbl -
            // cytavan_lbl".
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "pricing-failed-wrapper");
            // AddAttribute with only a name adds an attribute whose value is true, so it renders
            // as the bare attribute name.
            builder.AddAttribute(5, ScopeId);

            builder.OpenComponent<MudImage>(6);
            builder.AddComponentParameter(7, "Width", (int?)60);
            builder.AddComponentParameter(8, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(10);
            builder.AddComponentParameter(11, "Class", "pricing-paper-wrapper rounded-lg");
            // Each child content is a nested RenderFragment lambda. It must write through its own
            // builder (paper, stack, header, text or buttons). Writing to an outer builder there
            // would put the frames in the wrong place.
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(13);
                paper.AddComponentParameter(14, "Row", false);
                paper.AddComponentParameter(15, "Spacing", 0);
                paper.AddComponentParameter(16, "AlignItems", (AlignItems?)AlignItems.Center);
                paper.AddComponentParameter(17, "Justify", (Justify?)Justify.Center);
                paper.AddAttribute(18, "ChildContent", (RenderFragment)(stack =>
                {
                    // The player is added as a raw markup string, so its attributes go out exactly
                    // as written. ScopeId is concatenated in as a bare attribute. With no loop
                    // attribute, the animation plays once.
                    stack.AddMarkupContent(19, "<dotlottie-player src=\"/animations/pricing/failed-animation.json\" background=\"Transparent\" speed=\"1\" class=\"failed-animation\" direction=\"1\" mode=\"normal\" autoplay " + ScopeId + "></dotlottie-player>");

                    stack.OpenComponent<CytavanPlainText>(20);
                    stack.AddComponentParameter(21, "Class", "mb-2");
                    stack.AddComponentParameter(22, "Typo", Typo.body1);
                    stack.AddAttribute(23, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenElement(24, "b");
                        header.AddAttribute(25, ScopeId);
                        // AddContent adds the translated string as text, so any markup in a
                        // translation shows literally.
                        header.AddContent(26, _localizer["pricing_failed_processing_header"].Value);
                        header.CloseElement();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<CytavanPlainText>(28);
                    stack.AddComponentParameter(29, "Class", "pricing-failed-text");
                    stack.AddComponentParameter(30, "Typo", Typo.inherit);
                    stack.AddAttribute(31, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(32, _localizer["payment_failed_txt"].Value);
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<MudStack>(34);
                    // Row set to true puts the two buttons side by side: the outlined ticket
                    // button first, then the filled retry button.
                    stack.AddComponentParameter(35, "Row", true);
                    stack.AddComponentParameter(36, "AlignItems", (AlignItems?)AlignItems.Center);
                    stack.AddComponentParameter(37, "Justify", (Justify?)Justify.Center);
                    stack.AddAttribute(38, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<CytavanButton>(39);
                        buttons.AddComponentParameter(40, "TextColor", "var(--tertiary-btn-color)");
                        buttons.AddComponentParameter(41, "Variant", Variant.Outlined);
                        buttons.AddComponentParameter(42, "Class", "mt-7");
                        buttons.AddComponentParameter(43, "FullWidth", true);
                        buttons.AddComponentParameter(44, "Text", _localizer["open_ticket_button_txt"].Value);
                        buttons.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenTicketClick));
                        buttons.CloseComponent();

                        buttons.OpenComponent<CytavanButton>(47);
                        buttons.AddComponentParameter(48, "Text", _localizer["shop_payment_failed_btn"].Value);
                        buttons.AddComponentParameter(49, "TextColor", "var(--primary-btn-color)");
                        buttons.AddComponentParameter(50, "FullWidth", true);
                        buttons.AddComponentParameter(51, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(52, "Color", Color.Primary);
                        buttons.AddComponentParameter(53, "Variant", Variant.Filled);
                        buttons.AddComponentParameter(54, "Class", "mt-7");
                        // Retrying only goes back to /pricing. Nothing about the failed attempt is
                        // carried in the URL.
                        buttons.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTryAgainClick));
                        buttons.CloseComponent();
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
