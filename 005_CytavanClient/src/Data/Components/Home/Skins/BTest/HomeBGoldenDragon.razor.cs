/*
 * Renders a home-page header and a search row. The header shows a localized slogan, then a
 * localized subtitle beside a 120 by 33 logo. In the search row, a clickable filter control
 * holding a dragon image sits next to a ClientSearchBar. A click anywhere in that control, image
 * included, calls FilterClick, which navigates within the app to the game explore page with
 * sf=true. BuildRenderTree emits everything in one nested pass, and the injected localizer and
 * navigation manager are only read.
 */
namespace Cytavan.Client.Data.Components.Home.Skins.BTest;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

public class HomeBGoldenDragon : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }

    private void FilterClick()
    {
        // No full page reload, and a new history entry is pushed, so the browser's Back returns to
        // the home page.
        _navigationManager.NavigateTo("/game-explore?sf=true", false, false);
    }

    /// <summary>
    /// Sequence numbers 0 through 30 are literals in source order. Blazor's diff relies on them
    /// staying the same per call site between renders, so new content needs new unique numbers
    /// rather than reused ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "header");
        __builder.OpenComponent<CytavanPlainText>(2);
        __builder.AddComponentParameter(3, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h1));
        __builder.AddComponentParameter(4, "Class", "h1 client-headline");
        __builder.AddAttribute(5, "ChildContent", new Microsoft.AspNetCore.Components.RenderFragment((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            // MarkupString inserts the slogan as unescaped HTML, so tags in the resource string
            // are rendered rather than shown as text.
            __builder2.AddContent(6, new Microsoft.AspNetCore.Components.MarkupString(_localizer["client_home_slogan"]));
            }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(7, "\r\n    ");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "d-flex align-center justify-start mt-2");
        __builder.OpenComponent<CytavanPlainText>(10);
        __builder.AddComponentParameter(11, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.inherit));
        __builder.AddAttribute(12, "ChildContent", new Microsoft.AspNetCore.Components.RenderFragment((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.AddContent(13, _localizer["client_home_subtitle"]);
            }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(14, "\r\n        ");
        __builder.OpenComponent<MudImage>(15);
        __builder.AddComponentParameter(16, "Class", "ml-3");
        __builder.AddComponentParameter(17, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        __builder.AddComponentParameter(18, "Width", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(new System.Nullable<int>(120)));
        __builder.AddComponentParameter(19, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(new System.Nullable<int>(33)));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n\r\n");
        __builder.OpenElement(21, "div");
        __builder.AddAttribute(22, "id", "home-search-section-el");
        __builder.AddAttribute(23, "class", "d-flex flex-row align-center home-game-search");
        // The filter control is a div with its onclick attached directly, so clicks reach
        // FilterClick without any button element.
        __builder.OpenElement(24, "div");
        __builder.AddAttribute(25, "class", "home-game-search__filter-btn");
        // With this as the receiver, Blazor re-renders this component after FilterClick returns.
        __builder.AddAttribute<MouseEventArgs>(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new System.Action(FilterClick)));
        // The dragon image and the icon are static markup inside the clickable div, so a click on
        // either bubbles to the div's handler. The image path has no leading slash and resolves
        // against the document base URI.
        __builder.AddMarkupContent(27, "<div class=\"dragon-image\"><img src=\"images/skins/tier_3/golden_dragon/golden_dragon.webp\"></div>\r\n        <div class=\"filter-btn__icon\"></div>");
        __builder.CloseElement();
        __builder.AddMarkupContent(28, "\r\n\r\n    ");
        __builder.OpenComponent<ClientSearchBar>(29);
        __builder.AddComponentParameter(30, "Class", "search-bar client-menu-icon");
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
