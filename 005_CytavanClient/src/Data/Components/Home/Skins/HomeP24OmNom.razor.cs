/*
 * Renders the P24 OmNom home skin, starting with a static banner and then a home-wrapper. The
 * wrapper holds a sub-headline row (localized subtitle plus wordmark logo) above a localized h1
 * slogan, followed by a search section. Inside the search section, a background layer and the
 * OmNom hero image come first, then the shared search bar, and finally a filter button that
 * navigates to the game explore page. Placing the filter button after the search bar differs from
 * the Maggy, Ray and Ultrabot layouts. Sequence numbers run 0 to 34 in source order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeP24OmNom : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    /// <summary>
    /// Wired to the filter button's onclick, this navigates to /game-explore with the query flag
    /// sf=true.
    /// </summary>
    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "home-wrapper");

        builder.OpenElement(3, "div");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex align-center justify-start mt-2 client-sub-headline");

        builder.OpenComponent<CytavanPlainText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.body2);
        // The subtitle goes in as plain text, so the builder encodes it.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            content.AddContent(9, _localizer["archived_client_home_subtitle"].Value)));
        builder.CloseComponent();

        builder.AddMarkupContent(10, "\r\n            ");

        builder.OpenComponent<MudImage>(11);
        builder.AddComponentParameter(12, "Class", "ml-3");
        builder.AddComponentParameter(13, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        builder.AddComponentParameter(14, "Width", (int?)150);
        builder.AddComponentParameter(15, "Height", (int?)41);
        builder.CloseComponent();

        // This closes the sub-headline row, so the slogan below becomes a sibling of that row
        // inside the unclassed inner div.
        builder.CloseElement();

        builder.AddMarkupContent(16, "\r\n\r\n        ");

        builder.OpenComponent<CytavanPlainText>(17);
        builder.AddComponentParameter(18, "Typo", Typo.h1);
        builder.AddComponentParameter(19, "Class", "h1 client-headline");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
            content.AddContent(21, new MarkupString(_localizer["archived_client_home_slogan"].Value))));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(22, "\r\n\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "home-search-section-el");
        builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");
        // The background div is empty static markup, placed before the hero image in document
        // order.
        builder.AddMarkupContent(26, "<div class=\"hero-image-background\"></div>\r\n        ");
        builder.AddMarkupContent(27, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_omnom/omnom.webp\"></div>\r\n        ");

        builder.OpenComponent<ClientSearchBar>(28);
        builder.AddComponentParameter(29, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        builder.AddMarkupContent(30, "\r\n\r\n        ");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "home-game-search__filter-btn");
        builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(34, "<div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        // The inner call closes the search section, and the outer call closes the home-wrapper
        // opened at sequence 1, so the wrapper contains the search section as well.
        builder.CloseElement();
        builder.CloseElement();
    }
}
