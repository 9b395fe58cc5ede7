/*
 * Renders a clickable header showing the current version's icon and Title, which opens and closes
 * a panel holding the caller's ChildContent. A click or an Enter key on the header flips the
 * private _showDropdown flag. BuildRenderTree reads that flag, or the IsExpanded parameter, to
 * choose between the open panel and a rotated chevron. The callbacks are bound to this component,
 * so each event re-renders it and the new flag takes effect at once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components;

/// <summary>
/// A dropdown for version selection.
/// </summary>
public class CytavanVersionSelectionDropdown : ComponentBase
{
    /// <summary>
    /// Added with no value to every plain element rendered here. The same literal is also written
    /// inside both markup strings below, so a change has to be made in all those places.
    /// </summary>
    private const string ScopeAttribute = "b-yrzk4mcomk";

    private bool _showDropdown = false;

    [Parameter] public string Title { get; set; }
    [Parameter] public string IconUri { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>
    /// When true, the panel shows whatever _showDropdown holds, so clicks still flip the flag but
    /// cannot close the panel.
    /// </summary>
    [Parameter] public bool IsExpanded { get; set; }

    /// <summary>
    /// Toggles the visibility of the expansion panel.
    /// </summary>
    private void ToggleVisibility()
    {
        _showDropdown = !_showDropdown;
    }

    /// <summary>
    /// Toggles the visibility of the expansion panel when the user hits enter while the expansion panel is selected.
    /// </summary>
    private void ToggleVisibilityPressed(KeyboardEventArgs e)
    {
        // Code names the physical key, so both the main and the keypad Enter count; every other
        // key, Space included, leaves the panel as it is.
        if (e.Code is "Enter" or "NumpadEnter")
        {
            _showDropdown = !_showDropdown;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "version-dropdown-el");
        builder.AddAttribute(2, ScopeAttribute);
        builder.OpenComponent<MudItem>(3);
        builder.AddAttribute(4, "Class", "d-flex align-center version-dropdown relative px-2 py-2");
        builder.AddAttribute(5, "tabindex", "0");
        builder.AddAttribute(6, "title", Title);
        // Creating the callbacks with this as receiver makes Blazor re-render this component after
        // the handler runs, which is what shows the flipped flag.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleVisibility));
        builder.AddAttribute(8, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, ToggleVisibilityPressed));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudImage>(10);
            content.AddAttribute(11, "Src", IconUri);
            content.AddAttribute(12, "Height", (int?)26);
            content.AddAttribute(13, "Width", (int?)34);
            content.AddAttribute(14, "Class", "pr-2");
            content.CloseComponent();

            content.OpenComponent<MudDivider>(16);
            content.AddAttribute(17, "Vertical", true);
            content.AddAttribute(18, "FlexItem", true);
            content.CloseComponent();

            content.OpenComponent<CytavanPlainText>(20);
            content.AddAttribute(21, "Class", "pl-2 overflow-hidden selected-version-text");
            content.AddAttribute(22, "Typo", Typo.inherit);
            content.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, Title)));
            content.CloseComponent();

            // Example: with IsExpanded false, one click sets the flag to true and the panel shows;
            // a second click sets it back to false and only the rotated chevron remains.
            if (_showDropdown || IsExpanded)
            {
                content.AddMarkupContent(25, "<div class=\"expansion-panel-expand-icon\" b-yrzk4mcomk></div>");
                content.OpenElement(26, "div");
                // Stopping propagation keeps clicks and keys inside the open panel, such as
                // picking a version, from reaching the header handlers and toggling the panel
                // shut.
                content.AddEventStopPropagationAttribute(27, "onclick", true);
                content.AddEventStopPropagationAttribute(28, "onkeydown", true);
                content.AddAttribute(29, ScopeAttribute);
                content.OpenComponent<MudExpansionPanels>(30);
                content.AddAttribute(31, "Elevation", 0);
                content.AddAttribute(32, "Class", "version-expansion-container");
                content.AddAttribute(33, "ChildContent", (RenderFragment)(panels => panels.AddContent(34, ChildContent)));
                content.CloseComponent();
                content.CloseElement();
            }
            else
            {
                // The collapsed state differs from the open one only by the rotated-chevron-icon
                // class on the same icon element.
                content.AddMarkupContent(35, "<div class=\"expansion-panel-expand-icon rotated-chevron-icon\" b-yrzk4mcomk></div>");
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
