using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components.Interfaces;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanOverlay : ICytavanOverlay
{
    [Inject] private IServiceProvider _serviceProvider { get; init; } = null!;

    /// <summary>
    /// The header of the overlay which contains a headline and a description.
    /// </summary>
    [Parameter]
    public RenderFragment Head { get; init; } = null!;

    /// <summary>
    /// The body of the overlay which contains the actual content.
    /// </summary>
    [Parameter]
    public RenderFragment Body { get; init; } = null!;

    /// <summary>
    /// Allows to close the overlay easily with a close button within the overlay header.
    /// </summary>
    [Parameter]
    public bool EnableCloseButton { get; init; }

    /// <summary>
    /// Passed to the underlying overlay to close it when the user clicks outside of it.
    /// </summary>
    [Parameter]
    public bool AutoClose { get; init; }

    /// <summary>
    /// The CSS class of the overlay component.
    /// </summary>
    [Parameter]
    public string Class { get; init; } = string.Empty;

    /// <summary>
    /// The function that is called if the overlay is opened.
    /// </summary>
    [Parameter]
    public EventCallback OnOverlayOpen { get; init; }

    /// <summary>
    /// The function that is called if the overlay is closed.
    /// </summary>
    [Parameter]
    public EventCallback OnOverlayClose { get; init; }

    

    /// <summary>
    /// Passed to the overlay; defaults to true so the page behind it cannot scroll while it is
    /// shown.
    /// </summary>
    [Parameter] public bool LockScroll { get; init; } = true;

    private IStringLocalizer _localizer { get; set; } = null!;
    private bool _isVisible { get; set; }

    /// <summary>
    /// The label of the close button is set.
    /// </summary>
    private string _closeButtonLabel = "Close button";


    /// <summary>
    /// Opens the overlay.
    /// </summary>
    public async Task OpenAsync()
    {
        // The localizer is resolved on every open, so the close-button label is looked up again
        // each time; before the first open it stays at the English default.
        _localizer = _serviceProvider.GetRequiredService<IStringLocalizer>();

        var sLocalized = _localizer["general_close_btn_txt"];
        // A missing key keeps the previous label instead of showing the raw key.
        if (!sLocalized.ResourceNotFound)
        {
            _closeButtonLabel = sLocalized;
        }

        // Visibility is set before the open callback runs, so handlers already see the overlay as
        // shown. An unbound callback completes without doing anything.
        _isVisible = true;
        await OnOverlayOpen.InvokeAsync();
    }

    /// <summary>
    /// Closes the overlay.
    /// </summary>
    public async Task CloseAsync()
    {
        // Visibility is cleared before the close callback runs.
        _isVisible = false;
        await OnOverlayClose.InvokeAsync();
    }

    /// <summary>
    /// Allows to send logic before the component will be displayed.
    /// </summary>
    public Task<bool> DisplayPreconditionAsync()
    {
        // Always allows display.
        return Task.FromResult(true);
    }
}
