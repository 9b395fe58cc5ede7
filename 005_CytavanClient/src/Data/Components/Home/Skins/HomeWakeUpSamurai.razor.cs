/*
 * Renders the Wake Up Samurai home header: a home-wrapper containing a headline wrapper with the
 * localized h1 slogan followed by an empty red-circle div. The tree is built by hand with fixed
 * sequence numbers 0 to 9.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeWakeUpSamurai : ComponentBase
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
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "home-wrapper");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "client-headline-wrapper");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h1);
        builder.AddComponentParameter(6, "Class", "h1 client-headline");
        // MarkupString lets HTML in the slogan resource render as elements rather than escaped
        // text.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            content.AddContent(8, new MarkupString(_localizer["client_home_slogan"].Value))));
        builder.CloseComponent();

        // The leading whitespace and the circle div go in as one static markup frame, after the
        // slogan and inside the same headline wrapper.
        builder.AddMarkupContent(9, "\r\n        <div class=\"red-circle\"></div>");

        builder.CloseElement();
        builder.CloseElement();
    }
}
