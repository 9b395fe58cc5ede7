/*
 * Renders the page shown after registration: a localized window title, then a raised paper card
 * holding a bold header, a confirmation message and a button that goes to the login route.
 * BuildRenderTree draws the outer wrapper and hands the card's body to RenderPaperContent, which
 * in turn passes the header text to RenderHeader. All visible text comes from the injected
 * localizer and is read at render time. Sequence numbers rise across the three builders in render
 * order, so each frame keeps a fixed number the renderer can match between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Shared;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.LoginPages
{
    [Route("/register-success")]
    [Layout(typeof(LoginLayout))]
    public class RegisterSuccess : ComponentBase
    {
        /// <summary>
        /// Added as an attribute with no value, on the wrapper div and on the bold header element.
        /// </summary>
        private const string CssScope = "b-9jb2xmtdrr";
        /// <summary>
        /// Markup placed between the card's sections: a blank line followed by indentation
        /// whitespace.
        /// </summary>
        private const string SectionSpacing = "\r\n\r\n        ";

        [Inject]
        private NavigationManager _navManager { get; init; }
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        /// <summary>
        /// Wired to the card's button through the callback built in RenderPaperContent.
        /// </summary>
        public void BackToLogin()
        {
            _navManager.NavigateTo("/login");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Joins two localized labels with " - "; for example, labels "Sign up" and "Home" give
            // "Sign up - Home".
            string windowTitle = $"{_localizer["register_title_lbl"]} - {_localizer["cytavan_lbl"]}";

            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", windowTitle);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n\r\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "register-success-wrapper d-flex flex-row justify-center");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<MudPaper>(6);
            builder.AddComponentParameter(7, "Elevation", 4);
            builder.AddComponentParameter(8, "Class", "register-success-container d-flex flex-column align-center mx-5");
            // The method group is cast to RenderFragment, so RenderPaperContent runs with the
            // card's own builder when MudPaper renders its child content.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderPaperContent);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderPaperContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanPlainText>(10);
            builder.AddComponentParameter(11, "Typo", Typo.h3);
            builder.AddComponentParameter(12, "Class", "d-block mb-4");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderHeader);
            builder.CloseComponent();
            builder.AddMarkupContent(17, SectionSpacing);

            builder.OpenComponent<CytavanPlainText>(18);
            builder.AddComponentParameter(19, "Class", "register-success-container__message");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(message => message.AddContent(21, (string)_localizer["double_opt_in_modal_text"])));
            builder.CloseComponent();
            builder.AddMarkupContent(22, SectionSpacing);

            // The callback is created with this component as its receiver, so Blazor re-renders
            // this page after BackToLogin runs.
            EventCallback<MouseEventArgs> onBackToLogin = EventCallback.Factory.Create<MouseEventArgs>(this, BackToLogin);

            builder.OpenComponent<CytavanButton>(23);
            builder.AddComponentParameter(24, "Text", (string)_localizer["register_already_member_login_link_text"]);
            builder.AddComponentParameter(25, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(26, "Variant", Variant.Filled);
            builder.AddComponentParameter(27, "Color", Color.Primary);
            builder.AddComponentParameter(28, "Class", "mt-8 register-success-container__back-to-login-btn");
            builder.AddComponentParameter(29, "OnClick", onBackToLogin);
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Uses sequence numbers 14 to 16, which fall between the header's open (13) and the
            // spacing markup (17) in RenderPaperContent.
            builder.OpenElement(14, "b");
            builder.AddAttribute(15, CssScope);
            builder.AddContent(16, (string)_localizer["double_opt_in_modal_header"]);
            builder.CloseElement();
        }
    }
}
