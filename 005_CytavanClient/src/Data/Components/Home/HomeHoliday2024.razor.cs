/*
 * Renders only the search row of the home page, with a looping snowfall animation set above the
 * filter button. No headline, subtitle or logo is produced. The navigation manager handles the
 * filter click. Each render emits the same fixed markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;

namespace Cytavan.Client.Data.Components.Home
{
    /// <summary>
    /// Takes no parameters, and both services are injected by the framework before rendering.
    /// </summary>
    public class HomeHoliday2024 : ComponentBase
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; init; } = null!;

		private void FilterClick()
		{
            // Uses the same game-explore target with sf=true as the other home variants.
            _navigationManager.NavigateTo("/game-explore?sf=true");
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "home-search-section-el");
            __builder.AddAttribute(2, "class", "d-flex flex-row align-center home-game-search");
            __builder.OpenElement(3, "div");
            // Relative offsets add up. The wrapper moves 50px up and 43px right, and the player
            // inside moves 45px down and 28px left. The animation therefore ends 5px up and 15px
            // right of its normal spot, while the filter button keeps the full wrapper shift.
            __builder.AddAttribute(4, "style", "position: relative; top: -50px; left: 43px;");
            // dotlottie-player is a custom element added as plain markup with no Blazor bindings.
            // It autoplays, loops and runs at half speed.
            __builder.AddMarkupContent(5, "<dotlottie-player id=\"myLottie\" src=\"/animations/04_snowfall_piling_animation_icon.json\" background=\"Transparent\" autoplay loop speed=\"0.5\" style=\"width: 100px; height: auto; position: relative; top: 45px; left: -28px;\"></dotlottie-player>\r\n        ");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "home-game-search__filter-btn");
            // The receiver this lets the component re-render after FilterClick runs.
            __builder.AddAttribute(8, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(FilterClick)));
            __builder.AddMarkupContent(9, "<div class=\"filter-btn__icon\"></div>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n    ");
            __builder.OpenComponent<ClientSearchBar>(11);
            __builder.AddComponentParameter(12, "Class", "search-bar client-menu-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
        }
	}
}
