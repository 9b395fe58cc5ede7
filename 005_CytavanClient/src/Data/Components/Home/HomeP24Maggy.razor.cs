/*
 * Renders a home hero variant with a banner image above the content. A fixed slogan image takes
 * the place of the localized slogan text, and a character image sits inside the filter control of
 * the search row. The localizer supplies only the subtitle, and the navigation manager serves the
 * filter click. The component emits three top-level nodes (banner, headline block, search row)
 * with whitespace between them.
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
    /// Takes no parameters, and its two services are set by injection before the first render.
    /// </summary>
    public class HomeP24Maggy : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Same game-explore target with sf=true as the other variants.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            // The banner is added before any element is opened, so it becomes a top-level sibling
            // of the blocks that follow.
            __builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");
            __builder.OpenElement(1, "div");
            // The slogan is a fixed SVG at 516 by 43, so the same image shows for every culture
            // and no localized slogan is read here.
            __builder.AddMarkupContent(2, "<div><img src=\"images/skins/tier_3/p24_maggy/slogan.svg\" width=\"516\" height=\"43\"></div>\r\n    ");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "d-flex align-center justify-center mt-2");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(5);
            __builder.AddComponentParameter(6, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
            __builder.AddAttribute(7, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(8, ((string)_localizer["client_home_subtitle"]));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(9, "\r\n        ");
            // The wordmark is 150 by 41, matching the default variant's logo size.
            __builder.OpenComponent<global::MudBlazor.MudImage>(10);
            __builder.AddComponentParameter(11, "Class", "ml-3");
            __builder.AddComponentParameter(12, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
            __builder.AddComponentParameter(13, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(150));
            __builder.AddComponentParameter(14, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(41));
            __builder.CloseComponent();
            // Closes the subtitle row and then the headline block that contains it.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n\r\n");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "id", "home-search-section-el");
            __builder.AddAttribute(18, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "home-game-search__filter-btn");
            // Click events bubble from the character image to this div, so clicking the image also
            // triggers FilterClick.
            __builder.AddAttribute(21, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            // The character image and the icon are one static markup block with no handlers of
            // their own.
            __builder.AddMarkupContent(22, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_maggy/maggy.webp\"></div>\r\n        <div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\r\n\r\n    ");
            __builder.OpenComponent<ClientSearchBar>(24);
            __builder.AddComponentParameter(25, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
		}
	}
}
