/*
 * Renders the P24 Maggy home skin as three sibling blocks: a static banner image, a slogan block
 * with a localized subtitle beside the wordmark logo, and a search section. The search section
 * pairs a clickable filter button with the shared client search bar. The filter button carries the
 * Maggy hero image and navigates to the game explore page. All frames are emitted by hand with
 * fixed sequence numbers 0 to 25 in source order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeP24Maggy : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    /// <summary>
    /// Bound to the filter button's onclick below, this sends the browser to the explore route with
    /// the query flag sf=true.
    /// </summary>
    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");

        builder.OpenElement(1, "div");
        builder.AddMarkupContent(2, "<div><img src=\"images/skins/tier_3/p24_maggy/slogan.svg\" width=\"516\" height=\"43\"></div>\r\n    ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex align-center justify-center mt-2");

        builder.OpenComponent<CytavanPlainText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.body2);
        // Passed as a plain string, the subtitle is HTML-encoded, unlike the MarkupString slogans
        // used in the other skins.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            content.AddContent(8, _localizer["archived_client_home_subtitle"].Value)));
        builder.CloseComponent();

        builder.AddMarkupContent(9, "\r\n        ");

        builder.OpenComponent<MudImage>(10);
        builder.AddComponentParameter(11, "Class", "ml-3");
        builder.AddComponentParameter(12, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        // 150 by 41 keeps the wordmark at about a 3.66 to 1 ratio.
        builder.AddComponentParameter(13, "Width", (int?)150);
        builder.AddComponentParameter(14, "Height", (int?)41);
        builder.CloseComponent();

        builder.CloseElement();
        // The first call closes the flex row opened at sequence 3, and the second closes the
        // slogan block opened at sequence 1.
        builder.CloseElement();

        builder.AddMarkupContent(15, "\r\n\r\n");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "id", "home-search-section-el");
        builder.AddAttribute(18, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "home-game-search__filter-btn");
        // Because this component is the receiver, ComponentBase calls StateHasChanged on it after
        // FilterClick runs.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(22, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_maggy/maggy.webp\"></div>\r\n        <div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(23, "\r\n\r\n    ");

        builder.OpenComponent<ClientSearchBar>(24);
        builder.AddComponentParameter(25, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        builder.CloseElement();
    }
}
