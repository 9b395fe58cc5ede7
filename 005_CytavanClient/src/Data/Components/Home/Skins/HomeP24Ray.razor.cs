/*
 * Renders the P24 Ray home skin: a static banner, a block with the localized h1 slogan above a row
 * holding the localized subtitle and a smaller wordmark logo, and then a search section. The
 * search section is nested in an extra searchbar-background-image div. Inside it, the filter
 * button comes before the shared search bar; the button holds the Ray hero image and navigates to
 * the game explore page. Frames carry fixed sequence numbers 0 to 32 in source order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeP24Ray : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    private void FilterClick()
    {
        _navigationManager.NavigateTo("/game-explore?sf=true");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"polaris-banner-image\"><img src=\"images/logos/polaris_banner.webp\"></div>\r\n");

        builder.OpenElement(1, "div");

        builder.OpenComponent<CytavanPlainText>(2);
        // The slogan gets h1 typography and is passed as MarkupString, so HTML tags in the
        // resource render as elements.
        builder.AddComponentParameter(3, "Typo", Typo.h1);
        builder.AddComponentParameter(4, "Class", "h1 client-headline");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            content.AddContent(6, new MarkupString(_localizer["archived_client_home_slogan"].Value))));
        builder.CloseComponent();

        builder.AddMarkupContent(7, "\r\n    ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex align-center justify-center mt-2");

        builder.OpenComponent<CytavanPlainText>(10);
        // Typo.inherit lets the subtitle take its font style from the surrounding element instead
        // of a fixed MudBlazor typography.
        builder.AddComponentParameter(11, "Typo", Typo.inherit);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            content.AddContent(13, _localizer["archived_client_home_subtitle"].Value)));
        builder.CloseComponent();

        builder.AddMarkupContent(14, "\r\n        ");

        builder.OpenComponent<MudImage>(15);
        builder.AddComponentParameter(16, "Class", "ml-3");
        builder.AddComponentParameter(17, "Src", "/images/logos/CYTAVAN_Logo_wordmark.svg");
        // 120 by 33 is smaller than the 150 by 41 used in other skins but keeps close to the same
        // ratio, about 3.64 against 3.66.
        builder.AddComponentParameter(18, "Width", (int?)120);
        builder.AddComponentParameter(19, "Height", (int?)33);
        builder.CloseComponent();

        builder.CloseElement();
        // These calls close the subtitle row first, then the slogan block opened at sequence 1.
        builder.CloseElement();

        builder.AddMarkupContent(20, "\r\n\r\n");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "searchbar-background-image");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "home-search-section-el");
        builder.AddAttribute(25, "class", "d-flex flex-row align-center home-game-search");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "home-game-search__filter-btn");
        // With this component as receiver, a click runs FilterClick and then ComponentBase
        // re-renders the component.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterClick));
        builder.AddMarkupContent(29, "<div class=\"hero-image\"><img src=\"images/skins/tier_3/p24_ray/ray.webp\"></div>\r\n            <div class=\"filter-btn__icon\"></div>");
        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n\r\n        ");

        builder.OpenComponent<ClientSearchBar>(31);
        builder.AddComponentParameter(32, "Class", "search-bar client-menu-icon");
        builder.CloseComponent();

        builder.CloseElement();
        // The inner call ends the search section, and the outer call ends the background wrapper
        // opened at sequence 21.
        builder.CloseElement();
    }
}
