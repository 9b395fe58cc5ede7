/*
 * Renders the default home header as one empty div with class header, emitted as a single static
 * markup frame, so the output is the same on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Data.Components.Home.Skins;

public class HomeDefault : ComponentBase
{
    /// <summary>
    /// Set by Blazor's dependency injection before the component first renders.
    /// </summary>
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
        builder.AddMarkupContent(0, "<div class=\"header\"></div>");
    }
}
