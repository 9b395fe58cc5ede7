using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Filter;

public partial class CytavanFilterItem : ComponentBase
{
    #region Parameters
    /// <summary>
    /// The value of the filter item.
    /// </summary>
    [Parameter]
    public object? Value { get; set; }
    /// <summary>
    /// The text of the filter item.
    /// </summary>
    [Parameter]
    public string? Title { get; set; }
    /// <summary>
    /// An optional image link to display next to the title.
    /// </summary>
    [Parameter]
    public string? IconUri { get; set; }
    /// <summary>
    /// Alternative text by which the filter item may be identified in
    /// case the image fails to load.
    /// </summary>
    [Parameter]
    public string? IconAlt { get; set; }
    /// <summary>
    /// A boolean stating whether the item is default selected or not.
    /// </summary>
    [Parameter]
    public bool Default { get; set; }
    /// <summary>
    /// A boolean deciding whether an "x" icon may be displayed in the chip.
    /// </summary>
    [Parameter]
    public bool DisplayRemoveIcon { get; set; }
    /// <summary>
    /// A callback to invoke when the user has pressed the enter button
    /// while the chip is in focus.
    /// </summary>
    [Parameter]
    public EventCallback OnEnterPressed { get; set; }
    #endregion
    #region Cascading parameters
    /// <summary>
    /// A boolean value obtained from the parent filter tab.
    /// <br/>
    /// Stating whether the filter tab is expanded or not.
    /// </summary>
    [CascadingParameter(Name = "CytavanFilterTabIsExpanded")]
    private bool _filterTabIsExpanded { get; set; }
    #endregion
    #region Values
    /// <summary>
    /// The instance of the rendered component.
    /// </summary>
    private MudChip<object> _chip { get; set; } = new();

    /// <summary>
    /// The chip's selection as its chip set reports it.
    /// </summary>
    private bool _selected;

    /// <summary>
    /// The tab index of the chip.
    /// <br/>
    /// If the parent filter tab is expanded, then the value is
    /// set to zero, otherwise to -1.
    /// </summary>
    private int _expandedItemsTabIndex
    {
        get
        {
            // A collapsed parent tab hides its chips, so -1 keeps them out of keyboard tab order.
            // Without a cascaded value the flag is false, so the chip is never tabbable outside a
            // filter tab.
            if (!_filterTabIsExpanded)
            {
                return -1;
            }

            // Zero puts the chip in the page's natural tab order.
            return 0;
        }
    }
    #endregion
    #region Methods
    /// <summary>
    /// Invokes the <see cref="OnEnterPressed"/> callback if the enter button
    /// was pressed while the chip is in focus.
    /// </summary>
    /// <param name="args">The keyboard event triggered with the enter press.</param>
    private async Task ChipKeyPressed(KeyboardEventArgs args)
    {
        // Code names the physical key, so the main and numpad Enter keys must both be checked.
        // Every other key is ignored.
        if (args.Code == "Enter" || args.Code == "NumpadEnter")
        {
            await OnEnterPressed.InvokeAsync();
        }
    }
    #endregion
}
