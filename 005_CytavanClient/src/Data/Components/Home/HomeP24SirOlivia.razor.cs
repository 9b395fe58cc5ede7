/*
 * Renders a home hero variant with a banner image and then one home-wrapper block. The block holds
 * a right-aligned subtitle row with the logo, then the search row, and last the headline, which
 * carries a character image inside its content. The headline text is read from the atf_h1 key
 * instead of the slogan key the other variants use. The localizer supplies both text blocks, and
 * the navigation manager handles the filter click.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;

namespace Cytavan.Client.Data.Components.Home
{
    /// <summary>
    /// Takes no parameters, and both services are set by framework injection.
    /// </summary>
    public class HomeP24SirOlivia : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Same in-app game-explore target with sf=true as the other variants.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            // The banner is top-level. Its trailing line breaks become a whitespace text node
            // before home-wrapper.
            __builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n\r\n");
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "home-wrapper");
            __builder.OpenElement(3, "div");
            __builder.OpenElement(4, "div");
            // justify-end pushes the subtitle and logo to the right edge.
            __builder.AddAttribute(5, "class", "d-flex align-center justify-end");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(6);
            __builder.AddComponentParameter(7, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.inherit));
            __builder.AddAttribute(8, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(9, ((string)_localizer["client_home_subtitle"]));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(10, "\r\n            ");
            __builder.OpenComponent<global::MudBlazor.MudImage>(11);
            __builder.AddComponentParameter(12, "Class", "ml-3");
            __builder.AddComponentParameter(13, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
            // 120 by 33, the smaller logo size shared with the golden-dragon and Ray variants.
            __builder.AddComponentParameter(14, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(120));
            __builder.AddComponentParameter(15, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(33));
            __builder.CloseComponent();
            __builder.CloseElement();
            // Closes the subtitle row and its enclosing div, leaving home-wrapper open.
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n\r\n    ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "id", "home-search-section-el");
            __builder.AddAttribute(19, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "home-game-search__filter-btn");
            // The filter control precedes the search bar. Its handler navigates and then lets the
            // component re-render.
            __builder.AddAttribute(22, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            __builder.AddMarkupContent(23, "<div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.AddMarkupContent(24, "\r\n\r\n        ");
            __builder.OpenComponent<ClientSearchBar>(25);
            __builder.AddComponentParameter(26, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n\r\n    ");
            // The headline is rendered after the search row, still inside home-wrapper.
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(28);
            __builder.AddComponentParameter(29, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h1));
            __builder.AddComponentParameter(30, "Class", "h1 client-headline");
            __builder.AddAttribute(31, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // Reads atf_h1 rather than client_home_slogan, so editing the slogan resource does
                // not change this variant. MarkupString emits the value as raw HTML.
                __builder2.AddContent(32, new MarkupString(((string)_localizer["atf_h1"])));
                __builder2.AddMarkupContent(33, "\r\n        ");
                // The character image is part of the headline's ChildContent, so it appears
                // wherever CytavanPlainText places its child content and is not clickable for
                // navigation.
                __builder2.AddMarkupContent(34, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_olivia/olivia.webp\"></div>");
            }
            ));
            __builder.CloseComponent();
            // Closes home-wrapper, the last element still open.
            __builder.CloseElement();
		}
	}
}
