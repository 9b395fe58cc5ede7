/*
 * Base for account tab components that lets a tab raise its parent's OnOpenMenuArrowClick callback
 * through OpenMenuArrowClicked.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Data.Components.Base;
public abstract class MyAccountTabComponent : OwningComponentBase
{
    [Parameter]
    public EventCallback OnOpenMenuArrowClick { get; init; }

    protected async Task OpenMenuArrowClicked() => await OnOpenMenuArrowClick.InvokeAsync();
}
