using Microsoft.AspNetCore.Components;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Base;

/// <summary>
/// Base for components that wrap a CytavanOverlay and report opening and closing to the parent.
/// </summary>
public class OverlayComponent : OwningComponentBase
{
    [Parameter]
    public EventCallback OnOverlayOpen { get; set; }
    
    [Parameter]
    public EventCallback OnOverlayClose { get; set; }

    protected CytavanOverlay _overlay = new CytavanOverlay();

    /// <summary>
    /// Opens first, then notifies the parent, then re-renders.
    /// </summary>
    public async Task OpenAsync()
    {
        await _overlay.OpenAsync();
        await OnOverlayOpen.InvokeAsync();
        StateHasChanged();
    }

    public async Task CloseAsync()
    {
        await _overlay.CloseAsync();
        await OnOverlayClose.InvokeAsync();
        StateHasChanged();
    }
}
