/*
 * Renders a search row in which a filter control, topped by a looping snowfall animation, sits
 * next to a ClientSearchBar. Clicking the control calls FilterClick, which navigates within the
 * app to the game explore page with sf=true. The search bar lies outside the offset wrapper, so it
 * keeps its normal position.
 */
namespace Cytavan.Client.Data.Components.Home.Skins;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

public class HomeHoliday2024 : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }

    private void FilterClick()
    {
        // forceLoad false avoids a full reload, and replace false adds a history entry.
        _navigationManager.NavigateTo("/game-explore?sf=true", false, false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "home-search-section-el");
        __builder.AddAttribute(2, "class", "d-flex flex-row align-center home-game-search");
        __builder.OpenElement(3, "div");
        // Offsets add up for the player below: top -50 + 45 = -5px and left 43 - 28 = 15px from
        // its normal spot. The filter control, with no offset of its own, stays 50px up and 43px
        // right.
        __builder.AddAttribute(4, "style", "position: relative; top: -50px; left: 43px;");
        // Blazor only writes the dotlottie-player tag. As with any custom element, it animates
        // only if that element is defined on the page.
        __builder.AddMarkupContent(5, "<dotlottie-player id=\"myLottie\" src=\"/animations/04_snowfall_piling_animation_icon.json\" background=\"Transparent\" autoplay loop speed=\"0.5\" style=\"width: 100px; height: auto; position: relative; top: 45px; left: -28px;\"></dotlottie-player>\r\n        ");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "home-game-search__filter-btn");
        __builder.AddAttribute<MouseEventArgs>(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new System.Action(FilterClick)));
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
