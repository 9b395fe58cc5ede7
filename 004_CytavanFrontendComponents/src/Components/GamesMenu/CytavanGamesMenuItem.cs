/*
 * Renders a MudBlazor list item with the games-menu CSS class and tabindex -1, wrapping the child
 * content in an inner list item. OnParametersSet fixes up Class before each render, and
 * BuildRenderTree then passes it on.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.GamesMenu;

public class CytavanGamesMenuItem : MudListItem<object>
{
    private const string GamesMenuItemClass = " cytavan-games-menu-item";

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        Class = Class is null ? string.Empty : Class;
        // The constant's leading space separates it from existing classes, and the Contains check
        // stops it being appended again on later parameter updates. For example, a null Class
        // becomes " cytavan-games-menu-item" once and then stays that way.
        Class += Class.Contains(GamesMenuItemClass) ? string.Empty : GamesMenuItemClass;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudListItem<object>>(0);
        builder.AddComponentParameter(1, "Class", Class);
        builder.AddComponentParameter(2, "tabindex", "-1");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(child => child.AddContent(4, ChildContent)));
        builder.CloseComponent();
    }
}
