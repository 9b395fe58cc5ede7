/*
 * Renders a home hero variant that shows a banner image and then a single home-wrapper block.
 * Inside that block the subtitle-and-logo row comes first and the slogan headline sits below it,
 * the reverse of the default variant's order. The search row puts a decorative background and a
 * character image beside the search bar and places the filter button last. The localizer feeds
 * both text blocks, and the navigation manager handles only the filter click.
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
    /// Takes no parameters. Both services come from framework injection before the first render.
    /// </summary>
    public class HomeP24OmNom : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Navigates within the app to game-explore with sf=true, like the other variants.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            // A top-level banner, emitted before the wrapper opens.
            __builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");
            __builder.OpenElement(1, "div");
            // home-wrapper groups the text block and the search row, so the page body after the
            // banner is one element.
            __builder.AddAttribute(2, "class", "home-wrapper");
            __builder.OpenElement(3, "div");
            __builder.OpenElement(4, "div");
            // justify-start aligns the subtitle row to the left. The other variants centre it.
            __builder.AddAttribute(5, "class", "d-flex align-center justify-start mt-2 client-sub-headline");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(6);
            __builder.AddComponentParameter(7, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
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
            // 150 by 41, the default logo size.
            __builder.AddComponentParameter(14, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(150));
            __builder.AddComponentParameter(15, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(41));
            __builder.CloseComponent();
            // Closes only the subtitle row. The headline that follows still belongs to the inner
            // text div.
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n\r\n        ");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(17);
            __builder.AddComponentParameter(18, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h1));
            __builder.AddComponentParameter(19, "Class", "h1 client-headline");
            __builder.AddAttribute(20, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // The slogan goes out as raw HTML through MarkupString, and the subtitle above is
                // encoded as plain text.
                __builder2.AddContent(21, new MarkupString(((string)_localizer["client_home_slogan"])));
            }
            ));
            __builder.CloseComponent();
            // Closes the text div, so the search row becomes its sibling inside home-wrapper.
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\r\n\r\n    ");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "id", "home-search-section-el");
            __builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");
            // The background and the character image are siblings of the filter div rather than
            // its children, so clicks on them do not reach FilterClick.
            __builder.AddMarkupContent(26, "<div class=\"hero-image-background\"></div>\r\n        ");
            __builder.AddMarkupContent(27, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_omnom/omnom.webp\"></div>\r\n        ");
            __builder.OpenComponent<ClientSearchBar>(28);
            __builder.AddComponentParameter(29, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.AddMarkupContent(30, "\r\n\r\n        ");
            // Here the filter control comes after the search bar. In the other variants it comes
            // before.
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "class", "home-game-search__filter-btn");
            __builder.AddAttribute(33, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            __builder.AddMarkupContent(34, "<div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            // Closes the search row and then home-wrapper, balancing the opens of both.
            __builder.CloseElement();
            __builder.CloseElement();
        }
	}
}
