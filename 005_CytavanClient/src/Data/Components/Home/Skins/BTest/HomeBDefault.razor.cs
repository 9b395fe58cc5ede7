/*
 * Renders a home-page header and a search row. The header shows a localized slogan, then a
 * localized subtitle beside a 97 by 27 logo. The search row pairs a filter button with a
 * ClientSearchBar. BuildRenderTree builds all of this in one nested pass and wires the button's
 * click to FilterClick, which moves within the app to the game explore page with sf=true. The
 * injected localizer and navigation manager are only read.
 */
namespace Cytavan.Client.Data.Components.Home.Skins.BTest;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

public class HomeBDefault : ComponentBase
{
    /// <summary>
    /// Set by dependency injection through the init-only setter before rendering. This component
    /// reads the keys client_home_slogan and client_home_subtitle from it.
    /// </summary>
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }

    private void FilterClick()
    {
        // forceLoad false keeps navigation inside the running app instead of reloading the page,
        // and replace false pushes a new history entry, so Back returns here.
        _navigationManager.NavigateTo("/game-explore?sf=true", false, false);
    }

    /// <summary>
    /// Sequence numbers are fixed literals that rise in source order. Blazor matches nodes between
    /// renders by these numbers, so each call site must keep its own unique number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "header");
        __builder.OpenComponent<CytavanPlainText>(2);
        __builder.AddComponentParameter(3, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h1));
        __builder.AddComponentParameter(4, "Class", "h1");
        __builder.AddAttribute(5, "ChildContent", new Microsoft.AspNetCore.Components.RenderFragment((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            // Wrapping in MarkupString renders the localized slogan as raw HTML, so tags in the
            // resource string take effect. The subtitle below is written as encoded text instead.
            __builder2.AddContent(6, new Microsoft.AspNetCore.Components.MarkupString(_localizer["client_home_slogan"]));
            }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(7, "\r\n\r\n    ");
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
        __builder.AddComponentParameter(18, "Width", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(new System.Nullable<int>(97)));
        __builder.AddComponentParameter(19, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(new System.Nullable<int>(27)));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n\r\n");
        __builder.OpenElement(21, "div");
        __builder.AddAttribute(22, "id", "home-search-section-el");
        __builder.AddAttribute(23, "class", "d-flex flex-row align-center home-game-search");
        __builder.OpenElement(24, "button");
        __builder.AddAttribute(25, "class", "home-game-search__filter-btn");
        // Creating the callback with this as receiver makes Blazor re-render this component after
        // FilterClick returns.
        __builder.AddAttribute<MouseEventArgs>(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new System.Action(FilterClick)));
        __builder.AddMarkupContent(27, "<div class=\"filter-btn__icon\"></div>");
        __builder.CloseElement();
        __builder.AddMarkupContent(28, "\r\n\r\n    ");
        __builder.OpenComponent<ClientSearchBar>(29);
        __builder.AddComponentParameter(30, "Class", "search-bar client-menu-icon");
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
