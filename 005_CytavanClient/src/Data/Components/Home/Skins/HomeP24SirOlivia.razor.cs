/*
 * Renders the P24 Sir Olivia home skin: a static banner, then a home-wrapper holding a
 * right-aligned row with the localized subtitle and wordmark logo, the search section, and last a
 * localized h1 headline. Unlike the other P24 layouts, the headline comes after the search bar and
 * carries the Olivia hero image inside its own child content. Its filter button also holds only
 * the icon, with no hero image.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeP24SirOlivia : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    /// <summary>
    /// Bound to the filter button's onclick, this navigates to the explore route with the query
    /// flag sf=true.
    /// </summary>
    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n\r\n");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "home-wrapper");

        builder.OpenElement(3, "div");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex align-center justify-end");

        builder.OpenComponent<CytavanPlainText>(6);
        // Typo.inherit takes the subtitle's font style from the surrounding element.
        builder.AddComponentParameter(7, "Typo", Typo.inherit);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            content.AddContent(9, _localizer["archived_client_home_subtitle"].Value)));
        builder.CloseComponent();

        builder.AddMarkupContent(10, "\r\n            ");

        builder.OpenComponent<MudImage>(11);
        builder.AddComponentParameter(12, "Class", "ml-3");
        builder.AddComponentParameter(13, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        builder.AddComponentParameter(14, "Width", (int?)120);
        builder.AddComponentParameter(15, "Height", (int?)33);
        builder.CloseComponent();

        builder.CloseElement();
        // These calls close the justify-end row, then the unclassed div opened at sequence 3.
        builder.CloseElement();

        builder.AddMarkupContent(16, "\r\n\r\n    ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "id", "home-search-section-el");
        builder.AddAttribute(19, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "home-game-search__filter-btn");
        // With this component as receiver, ComponentBase re-renders it after the click handler
        // returns.
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(23, "<div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(24, "\r\n\r\n        ");

        builder.OpenComponent<ClientSearchBar>(25);
        builder.AddComponentParameter(26, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(27, "\r\n\r\n    ");

        builder.OpenComponent<CytavanPlainText>(28);
        builder.AddComponentParameter(29, "Typo", Typo.h1);
        builder.AddComponentParameter(30, "Class", "h1 client-headline");
        // The child content is a block lambda, so the headline text and the hero image both render
        // inside the CytavanPlainText component and share its h1 typography and client-headline
        // class.
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
        {
            // This uses the archived_atf_h1 resource rather than the slogan key the other skins
            // use, and MarkupString renders its HTML as elements.
            content.AddContent(32, new MarkupString(_localizer["archived_atf_h1"].Value));
            content.AddMarkupContent(33, "\r\n        ");
            content.AddMarkupContent(34, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_olivia/olivia.webp\"></div>");
        }));
        builder.CloseComponent();

        // This closes the home-wrapper opened at sequence 1, so the headline sits inside it after
        // the search section.
        builder.CloseElement();
    }
}
