/*
 * Builds a home-page header variant with RenderTreeBuilder and no banner image. A localized slogan
 * sits in a headline wrapper followed by a decorative red-circle element and a centred subtitle
 * beside a smaller wordmark logo. Below that is a search row whose filter button holds only an
 * icon, next to the shared search bar. The filter button's onclick calls FilterClick, the only
 * user of the injected NavigationManager. Open and Close calls must stay paired in nesting order
 * for children to land in the right parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;
using MudBlazor;

namespace Cytavan.Client.Data.Components.Home;

/// <summary>
/// Main Code Behind Class for the client home component.
/// </summary>
public class HomeWakeUpSamurai : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }

    [Inject] private NavigationManager _navigationManager { get; init; }
    
    /// <summary>
    /// The explore page is opened with sf=true in the query string.
    /// </summary>
    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    /// <summary>
    /// The literal, ascending sequence numbers let Blazor match frames across renders, so they must
    /// not be computed or reused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "home-wrapper");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "client-headline-wrapper");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h1);
        builder.AddComponentParameter(6, "Class", "h1 client-headline");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(slogan =>
            slogan.AddContent(8, new MarkupString(_localizer["client_home_slogan"]))));
        builder.CloseComponent();

        builder.AddMarkupContent(9, "\r\n        <div class=\"red-circle\"></div>\r\n        ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex align-center justify-center mt-2");

        builder.OpenComponent<CytavanPlainText>(12);
        // Typo.inherit lets the subtitle take its typography from the surrounding element.
        builder.AddComponentParameter(13, "Typo", Typo.inherit);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(subtitle =>
            subtitle.AddContent(15, (string)_localizer["client_home_subtitle"])));
        builder.CloseComponent();

        builder.AddMarkupContent(16, "\r\n            ");

        builder.OpenComponent<MudImage>(17);
        builder.AddComponentParameter(18, "Class", "ml-3");
        builder.AddComponentParameter(19, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        // The logo here is 120 by 33.
        builder.AddComponentParameter(20, "Width", (int?)120);
        builder.AddComponentParameter(21, "Height", (int?)33);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(22, "\r\n\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "home-search-section-el");
        builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "home-game-search__filter-btn");
        // Binding with this as receiver re-renders the component after each click.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(29, "<div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n\r\n        ");

        builder.OpenComponent<ClientSearchBar>(31);
        builder.AddComponentParameter(32, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        // Closes the search row, then the outer home-wrapper.
        builder.CloseElement();
        builder.CloseElement();
    }
}
