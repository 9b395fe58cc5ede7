/*
 * Renders the P24 Ultrabot home skin: a static banner, then a home-wrapper. The wrapper holds a
 * block with the localized h1 slogan above a right-aligned row of subtitle and wordmark, followed
 * by the search section. In the search section, a filter button carrying the Ultrabot hero image
 * comes before the shared search bar and navigates to the game explore page. Sequence numbers run
 * 0 to 32 in source order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeP24Ultrabot : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    /// <summary>
    /// Target of the filter button's onclick below, this navigates with the query flag sf=true
    /// attached to the route.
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

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h1);
        builder.AddComponentParameter(6, "Class", "h1 client-headline");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            content.AddContent(8, new MarkupString(_localizer["archived_client_home_slogan"].Value))));
        builder.CloseComponent();

        builder.AddMarkupContent(9, "\r\n\r\n        ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex align-center justify-end mt-2");

        builder.OpenComponent<CytavanPlainText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.body2);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            content.AddContent(15, _localizer["archived_client_home_subtitle"].Value)));
        builder.CloseComponent();

        builder.AddMarkupContent(16, "\r\n            ");

        builder.OpenComponent<MudImage>(17);
        builder.AddComponentParameter(18, "Class", "ml-3");
        builder.AddComponentParameter(19, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        // 150 by 41 matches the Maggy and OmNom wordmark size, a ratio of about 3.66 to 1.
        builder.AddComponentParameter(20, "Width", (int?)150);
        builder.AddComponentParameter(21, "Height", (int?)41);
        builder.CloseComponent();

        builder.CloseElement();
        // These calls close the subtitle row and then the slogan block; the home-wrapper stays
        // open, so the search section lands inside it.
        builder.CloseElement();

        builder.AddMarkupContent(22, "\r\n\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "home-search-section-el");
        builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "home-game-search__filter-btn");
        // With this component as receiver, ComponentBase calls StateHasChanged after FilterClick
        // returns.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(29, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_ultrabot/ultrabot.webp\"></div>\r\n            <div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n\r\n        ");

        builder.OpenComponent<ClientSearchBar>(31);
        builder.AddComponentParameter(32, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        builder.CloseElement();
        // These calls close the search section and then the home-wrapper opened at sequence 1.
        builder.CloseElement();
    }
}
