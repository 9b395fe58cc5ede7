using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Chips;

/// <summary>
/// Filter chip component.
/// </summary>
public partial class FilterChip : ComponentBase
{
    /// <summary>
    /// The displayed text.
    /// </summary>
    [Parameter]
    public string Text { get; set; } = null!;

    /// <summary>
    /// An optional href. Pressing Enter navigates to it instead of clearing.
    /// </summary>
    [Parameter]
    public string Href { get; init; } = null!;

    /// <summary>
    /// The typo of the displayed text.
    /// </summary>
    [Parameter]
    public Typo Typo { get; set; }

    /// <summary>
    /// Called when the close chip is clicked.
    /// </summary>
    [Parameter]
    public EventCallback OnClear { get; set; }

    /// <summary>
    /// The navigation manager for navigation.
    /// </summary>
    [Inject]
    private NavigationManager _navigationManager { get; init; } = null!;

    private async Task Clear()
    {
        // Both clicking the chip and pressing Enter without an Href go through OnClear.
        await OnClear.InvokeAsync();
    }

    private async Task KeyPressed(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            // An Href that is empty or only whitespace counts as absent, so Enter clears the chip
            // just as a click does.
            if (string.IsNullOrWhiteSpace(Href))
            {
                await OnClear.InvokeAsync();
            }
            else
            {
                // When an Href is set, Enter only navigates and OnClear is not raised. A mouse
                // click still clears.
                _navigationManager.NavigateTo(Href);
            }
        }
    }
}
