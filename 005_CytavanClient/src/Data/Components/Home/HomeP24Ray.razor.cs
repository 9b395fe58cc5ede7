/*
 * Renders a home hero variant with a banner image, a slogan headline, and a subtitle row with the
 * smaller logo. The search row is wrapped in an extra background div. A character image inside the
 * filter control makes that image part of the clickable area. The localizer supplies both text
 * blocks on each render, and the navigation manager handles the filter click.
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
    /// Takes no parameters, and its services are injected before the first render.
    /// </summary>
    public class HomeP24Ray : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Uses the same in-app game-explore target with sf=true as the other home variants.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            // The top-level banner comes before any opened element.
            __builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");
            __builder.OpenElement(1, "div");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(2);
            __builder.AddComponentParameter(3, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h1));
            __builder.AddComponentParameter(4, "Class", "h1 client-headline");
            __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // MarkupString emits the slogan as raw HTML. The subtitle stays encoded text.
                __builder2.AddContent(6, new MarkupString(((string)_localizer["client_home_slogan"])));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n    ");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "d-flex align-center justify-center mt-2");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(10);
            // Typo.inherit lets the subtitle take the surrounding text style.
            __builder.AddComponentParameter(11, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.inherit));
            __builder.AddAttribute(12, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(13, ((string)_localizer["client_home_subtitle"]));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(14, "\r\n        ");
            __builder.OpenComponent<global::MudBlazor.MudImage>(15);
            __builder.AddComponentParameter(16, "Class", "ml-3");
            __builder.AddComponentParameter(17, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
            // The 120 by 33 logo keeps about the same 3.6 ratio as the 150 by 41 one.
            __builder.AddComponentParameter(18, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(120));
            __builder.AddComponentParameter(19, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(33));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(20, "\r\n\r\n");
            __builder.OpenElement(21, "div");
            // This wrapper adds one nesting level around the search row, which is why three Close
            // calls end the method instead of two.
            __builder.AddAttribute(22, "class", "searchbar-background-image");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "id", "home-search-section-el");
            __builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(26, "div");
            __builder.AddAttribute(27, "class", "home-game-search__filter-btn");
            // Clicks on the character image bubble up to this div and trigger FilterClick.
            __builder.AddAttribute(28, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            // The character image and the icon are one static markup block without handlers.
            __builder.AddMarkupContent(29, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_ray/ray.webp\"></div>\r\n            <div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.AddMarkupContent(30, "\r\n\r\n        ");
            __builder.OpenComponent<ClientSearchBar>(31);
            __builder.AddComponentParameter(32, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            // Closes the search row, and the next call closes the background wrapper.
            __builder.CloseElement();
            __builder.CloseElement();
		}
	}
}
