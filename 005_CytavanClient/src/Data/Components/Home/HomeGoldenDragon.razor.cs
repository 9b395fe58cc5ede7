/*
 * Renders a golden-dragon home hero with the same three blocks as the default variant: a slogan
 * headline, a subtitle row with the logo, and a search row. Here the headline gets the extra
 * client-headline class, the subtitle takes inherited typography, and the logo is smaller. The
 * filter control is a div that wraps a dragon image together with the filter icon. The localizer
 * feeds the text on each render, and the navigation manager is used only by the filter click.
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
    /// Takes no parameters. The framework fills both injected properties before the first render,
    /// so the null! initializers are never what the render tree reads.
    /// </summary>
    public class HomeGoldenDragon : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Leads to the same game-explore address with sf=true as the other home variants, routed
		/// inside the client app.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		/// <summary>
		/// The sequence numbers passed to each builder call must stay fixed literals so the
		/// renderer can match frames across renders, and the Open and Close calls must stay
		/// balanced.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            __builder.OpenElement(0, "div");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(1);
            __builder.AddComponentParameter(2, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h1));
            __builder.AddComponentParameter(3, "Class", "h1 client-headline");
            __builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // The slogan goes out as raw HTML through MarkupString, while the subtitle further
                // down is encoded as plain text.
                __builder2.AddContent(5, new MarkupString(((string)_localizer["client_home_slogan"])));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n    ");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex align-center justify-center mt-2");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(9);
            // Typo.inherit makes the subtitle take its text style from the surrounding markup
            // instead of a fixed MudBlazor style.
            __builder.AddComponentParameter(10, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.inherit));
            __builder.AddAttribute(11, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(12, ((string)_localizer["client_home_subtitle"]));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(13, "\r\n        ");
            __builder.OpenComponent<global::MudBlazor.MudImage>(14);
            __builder.AddComponentParameter(15, "Class", "ml-3");
            __builder.AddComponentParameter(16, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
            // 120 by 33 keeps nearly the same shape as the 150 by 41 logo used elsewhere: 3.64
            // against 3.66.
            __builder.AddComponentParameter(17, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(120));
            __builder.AddComponentParameter(18, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(33));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n\r\n");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "id", "home-search-section-el");
            __builder.AddAttribute(22, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "home-game-search__filter-btn");
            // The filter control is a div rather than a button. Click events bubble, so a click on
            // the dragon image inside it also reaches FilterClick and navigates.
            __builder.AddAttribute(25, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            // The dragon image and the icon are added as a single static markup block. They carry
            // no handlers of their own and depend on the parent div's click.
            __builder.AddMarkupContent(26, "<div class=\"dragon-image\"><img src=\"images/skins/tier_3/golden_dragon/golden_dragon.webp\"></div>\r\n        <div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n\r\n    ");
            __builder.OpenComponent<ClientSearchBar>(28);
            __builder.AddComponentParameter(29, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
		}
	}
}
