/*
 * Renders the golden dragon home header: a header div holding a localized h1 slogan, followed by a
 * static dragon image. The tree is built by hand in BuildRenderTree with constant sequence
 * numbers, which Blazor's diff uses to match frames across renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeGoldenDragon : ComponentBase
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
        // Attributes must be added right after OpenElement and before any child frame, or the
        // builder throws.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "header");

        builder.OpenComponent<CytavanPlainText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h1);
        builder.AddComponentParameter(4, "Class", "h1 client-headline");
        // Wrapping the slogan in MarkupString renders any HTML in the resource text as elements
        // instead of escaped text.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            content.AddContent(6, new MarkupString(_localizer["client_home_slogan"].Value))));
        builder.CloseComponent();

        builder.AddMarkupContent(7, "\r\n    ");
        builder.AddMarkupContent(8, "<div class=\"dragon-image\"><img src=\"images/skins/tier_3/golden_dragon/golden_dragon.webp\"></div>");
        builder.CloseElement();
    }
}
