/*
 * Code-behind for a tour overlay that keeps its visibility, title, text and progress in private
 * state. OpenAsync and CloseAsync flip visibility and then raise the matching parent callback.
 * DisplayPreconditionAsync always allows display, and SetProgress stores the value the caller
 * passes.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.FrontendComponents.Components.Interfaces;

namespace Cytavan.Client.Data.Components.Overlays;

public partial class ClientTourOverlay : ComponentBase, ICytavanOverlay
{
    [Parameter]
    public RenderFragment Body { get; init; }

    [Parameter]
    public bool EnableCloseButton { get; init; }

    [Parameter]
    public string Class { get; init; }

    [Parameter]
    public EventCallback OnOverlayOpen { get; init; }

    [Parameter]
    public EventCallback OnOverlayClose { get; init; }

    [Parameter]
    public EventCallback OnSkip { get; init; }

    public string Title
    {
        get => _title;
        set => _title = value; 
    }

    public string Text
    {
        get => _text;
        set => _text = value;
    }

    /// <summary>
    /// Read-only to callers: visibility changes only through OpenAsync and CloseAsync.
    /// </summary>
    public bool IsVisible => _isVisible;

    private bool _isVisible { get; set; }
    private double _tourProgress { get; set; }

    private string _title { get; set; }
    
    private string _text { get; set; }

    public async Task OpenAsync()
    {
        // The flag is set before the callback, so an OnOverlayOpen handler already sees IsVisible
        // as true.
        _isVisible = true;

        await OnOverlayOpen.InvokeAsync();
    }

    public async Task CloseAsync()
    {
        _isVisible = false;

        await OnOverlayClose.InvokeAsync();
    }

    public Task<bool> DisplayPreconditionAsync()
    {
        // There is no condition, so this overlay may always be shown.
        return Task.FromResult(true);
    }

    public void SetProgress(double progress)
    {
        // The value is stored as given, with no range check or clamping.
        _tourProgress = progress;
    }
}
