/*
 * Renders the default home-page hero: a localized slogan headline, then a row with the localized
 * subtitle and the wordmark logo, then a search row holding a filter button and the
 * ClientSearchBar component. Both injected services serve the single render tree. The localizer
 * supplies the two text blocks on every render. The navigation manager is used only when the
 * filter button is clicked. No field holds state between renders, so the output changes only when
 * the localized strings do.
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
    /// Takes no parameters. The null! initializers only silence nullable warnings, because the
    /// framework sets both injected properties before the component first renders.
    /// </summary>
    public class HomeDefault : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		/// <summary>
		/// Moves to the game-explore page with the query string sf=true. NavigateTo with no options
		/// routes inside the client app instead of forcing a full page load.
		/// </summary>
		private void FilterClick()
		{
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		/// <summary>
		/// Every Open call is matched by a Close call in reverse order. The integer in each builder
		/// call is a fixed sequence number that the renderer uses to pair frames between renders,
		/// so these numbers must stay literal and unique and must not be computed.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            __builder.OpenElement(0, "div");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(1);
            __builder.AddComponentParameter(2, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h1));
            __builder.AddComponentParameter(3, "Class", "h1");
            __builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // MarkupString emits the slogan as raw HTML, so tags in the resource value become
                // real elements. The subtitle below passes a plain string, which is HTML-encoded
                // instead.
                __builder2.AddContent(5, new MarkupString(((string)_localizer["client_home_slogan"])));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n\r\n    ");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex align-center justify-center mt-2");
            __builder.OpenComponent<global::Cytavan.FrontendComponents.Components.CytavanPlainText>(9);
            __builder.AddComponentParameter(10, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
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
            // TypeCheck pins the literal to int?, the type of the MudImage parameter. A size of
            // 150 by 41 gives a width-to-height ratio of about 3.66.
            __builder.AddComponentParameter(17, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(150));
            __builder.AddComponentParameter(18, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<int>>(41));
            __builder.CloseComponent();
            // Closes the subtitle-and-logo row first and then, on the next call, the outer div
            // that also holds the headline.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n\r\n");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "id", "home-search-section-el");
            __builder.AddAttribute(22, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(23, "button");
            __builder.AddAttribute(24, "class", "home-game-search__filter-btn");
            // The button element itself carries the handler. An EventCallback created with this as
            // receiver runs FilterClick and then lets this component re-render.
            __builder.AddAttribute(25, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            __builder.AddMarkupContent(26, "<div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n\r\n    ");
            __builder.OpenComponent<ClientSearchBar>(28);
            __builder.AddComponentParameter(29, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
		}
	}
}
