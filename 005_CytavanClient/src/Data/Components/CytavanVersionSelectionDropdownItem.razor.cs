/*
 * Renders one selectable version as a small MudChip followed by a divider, showing Text with a
 * badge dot when IsSelected. A mouse click and an Enter key on the chip both invoke OnClick with
 * Value, leaving the caller to record the choice and pass IsSelected back. The chip's Default and
 * Value parameters hand the selection state and identity to the surrounding chip set.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components;

/// <summary>
/// A single selectable item in the version selection dropdown.
/// </summary>
public class CytavanVersionSelectionDropdownItem<T> : ComponentBase
{
    private const string ScopeAttribute = "b-35530xilr4";

    [Parameter] public string Text { get; set; }
    [Parameter] public bool IsSelected { get; set; } = false;
    [Parameter] public T Value { get; set; }
    [Parameter] public EventCallback<T> OnClick { get; set; }

    /// <summary>
    /// Invokes the click callback when the user presses enter while the item is focused.
    /// </summary>
    private async Task KeyPressed(KeyboardEventArgs e)
    {
        // Code is the physical key, so the main and keypad Enter both select. OnClick is awaited,
        // so an exception from the caller's handler surfaces here.
        if (e.Code is "Enter" or "NumpadEnter")
        {
            await OnClick.InvokeAsync(Value);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, ScopeAttribute);
        builder.OpenComponent<MudChip>(2);
        // Sends the same payload as KeyPressed. With no OnClick delegate set, InvokeAsync does
        // nothing, so the chip then selects nothing outside the chip set.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(Value)));
        // Seeds the chip's selected state from IsSelected so the set marks the current version.
        builder.AddAttribute(4, "Default", (bool?)IsSelected);
        builder.AddAttribute(5, "Class", "version-list-item");
        // Boxed to object so any T can be handed to the chip's Value parameter.
        builder.AddAttribute(6, "Value", (object)Value);
        builder.AddAttribute(7, "Size", Size.Small);
        builder.AddAttribute(8, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyPressed));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "d-flex flex-row align-center justify-space-between");
            content.AddAttribute(12, "style", "width: 100%;");
            content.AddAttribute(13, ScopeAttribute);
            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "d-flex flex-row align-center");
            content.AddAttribute(16, ScopeAttribute);

            // The selected branch adds pr-3 to leave space for the badge dot and sets the font
            // color explicitly.
            if (IsSelected)
            {
                content.OpenComponent<MudBadge>(17);
                content.AddAttribute(18, "Origin", Origin.CenterRight);
                content.AddAttribute(19, "Dot", true);
                content.AddAttribute(20, "ChildContent", (RenderFragment)(badge =>
                {
                    badge.OpenComponent<CytavanPlainText>(21);
                    badge.AddAttribute(22, "Typo", Typo.inherit);
                    badge.AddAttribute(23, "Class", "ml-3 pr-3");
                    badge.AddAttribute(24, "Style", "color: var(--font-color); line-height: 1;");
                    badge.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, Text)));
                    badge.CloseComponent();
                }));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<CytavanPlainText>(27);
                content.AddAttribute(28, "Typo", Typo.inherit);
                content.AddAttribute(29, "Class", "ml-3");
                content.AddAttribute(30, "Style", "line-height: 1;");
                content.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, Text)));
                content.CloseComponent();
            }

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
        // The divider sits outside the chip but inside the outer div, so every item, the last one
        // included, is followed by a line.
        builder.OpenComponent<MudDivider>(34);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
