using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Cytavan.FrontendComponents.Components.Filter;

public partial class CytavanFilter : ComponentBase
{
    #region Parameters
    /// <summary>
    /// The amount of items the user has selected.
    /// </summary>
    [Parameter]
    public int SelectedCount { get; set; }
    /// <summary>
    /// The content to display inside the filter drawer.
    /// <br/>
    /// May be a group of filter items.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// The callback to invoke when the user clicks the "Clear filters" button.
    /// </summary>
    [Parameter]
    public EventCallback OnClearButtonClicked { get; set; }
    /// <summary>
    /// The callback to invoke when the user clicks the "Apply filters" button.
    /// </summary>
    [Parameter]
    public EventCallback OnApplyButtonClicked{ get; set; }
    /// <summary>
    /// A boolean to set the drawer opened or closed.
    /// </summary>
    [Parameter]
    public bool IsOpen { get; set; }

    /// <summary>
    /// A callback invoked when the <see cref="IsOpen"/> boolean is changed.
    /// </summary>
    [Parameter]
    public EventCallback<bool> IsOpenChanged { get; set; }
    #endregion
    #region Injectables
    /// <summary>
    /// Injectable service containing all localized text.
    /// </summary>
    [Inject]
    private IStringLocalizer<CytavanFilter> _localizer { get; init; } = default!;
    #endregion
    #region Values
    /// <summary>
    /// A boolean stating whether the drawer is opened or not.
    /// </summary>
    private bool _isOpened { get; set; }
    /// <summary>
    /// Read-only view of the drawer state for code holding a reference to this component. It
    /// follows Open, Close and the drawer's own changes, not the IsOpen parameter.
    /// </summary>
    public bool DrawerIsOpen => _isOpened;
    #endregion
    #region Methods
    /// <summary>
    /// Opens the drawer.
    /// </summary>
    public async Task Open()
    {
        _isOpened = true;
        // The field is set first so the callback and any re-render see the new state. The callback
        // runs even when the drawer was already open.
        await IsOpenChanged.InvokeAsync(_isOpened);
    }
    
    /// <summary>
    /// Closes the drawer. 
    /// </summary>
    public async Task Close()
    {
        _isOpened = false;
        await IsOpenChanged.InvokeAsync(_isOpened);
    }
    /// <summary>
    /// Invokes the <see cref="OnClearButtonClicked"/> event callback parameter.
    /// </summary>
    private async Task Clear()
    {
        await OnClearButtonClicked.InvokeAsync();
    }
    /// <summary>
    /// Invokes the <see cref="OnApplyButtonClicked"/> event callback parameter.
    /// </summary>
    private async Task Apply()
    {
        await OnApplyButtonClicked.InvokeAsync();
    }
    /// <summary>
    /// Sets the visibility of the filter drawer.
    /// </summary>
    /// <param name="isOpen">A boolean stating whether the filter drawer is open or not.</param>
    private async Task DrawerOpenChanged(bool isOpen)
    {
        // Keeps _isOpened in step when MudDrawer changes its own open state, so the close, clear
        // and apply buttons leave the tab order once the drawer closes.
        _isOpened = isOpen;
        await IsOpenChanged.InvokeAsync(_isOpened);
    }
    #endregion
}
