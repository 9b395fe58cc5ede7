/*
 * Builds a home-page header directly with RenderTreeBuilder instead of Razor markup. It renders a
 * banner image, then a localized slogan and subtitle next to the wordmark logo, then a search row
 * with a clickable filter button and the shared search bar. The injected localizer supplies both
 * texts. The NavigationManager is used only by FilterClick, which the filter button's onclick
 * calls. Each Open call is matched by a Close in nesting order, so moving one changes which
 * element later attributes and children attach to.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;
using MudBlazor;

namespace Cytavan.Client.Data.Components.Home;

public class HomeP24Ultrabot : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }

    [Inject] private NavigationManager _navigationManager { get; init; }
    
    /// <summary>
    /// The navigation target carries the query flag sf=true; the click's MouseEventArgs are not
    /// used.
    /// </summary>
    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    /// <summary>
    /// Sequence numbers are fixed literals that rise through the method so Blazor's diff can match
    /// frames between renders; computing or reusing them would break that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "home-wrapper");

        builder.OpenElement(3, "div");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h1);
        builder.AddComponentParameter(6, "Class", "h1 client-headline");
        // MarkupString makes the slogan's resource value render as raw HTML, while the subtitle
        // below is cast to string and encoded as text.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(slogan =>
            slogan.AddContent(8, new MarkupString(_localizer["client_home_slogan"]))));
        builder.CloseComponent();

        builder.AddMarkupContent(9, "\r\n\r\n        ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex align-center justify-end mt-2");

        builder.OpenComponent<CytavanPlainText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.body2);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(subtitle =>
            subtitle.AddContent(15, (string)_localizer["client_home_subtitle"])));
        builder.CloseComponent();

        builder.AddMarkupContent(16, "\r\n            ");

        builder.OpenComponent<MudImage>(17);
        builder.AddComponentParameter(18, "Class", "ml-3");
        builder.AddComponentParameter(19, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        // The logo is fixed at 150 by 41.
        builder.AddComponentParameter(20, "Width", (int?)150);
        builder.AddComponentParameter(21, "Height", (int?)41);
        builder.CloseComponent();

        // Closes the flex row first, then the headline block.
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(22, "\r\n\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "home-search-section-el");
        builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "home-game-search__filter-btn");
        // Creating the callback with this as receiver makes the component re-render after
        // FilterClick runs.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(29, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_ultrabot/ultrabot.webp\"></div>\r\n            <div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n\r\n        ");

        builder.OpenComponent<ClientSearchBar>(31);
        builder.AddComponentParameter(32, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        // Closes the search row, then the home-wrapper, leaving the banner as the only markup
        // outside the wrapper.
        builder.CloseElement();
        builder.CloseElement();
    }
}
