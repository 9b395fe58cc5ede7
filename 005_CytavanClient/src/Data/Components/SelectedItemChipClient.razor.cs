/*
 * Renders an inline chip that shows Text next to an icon, and forwards any click on the chip to
 * the parent through OnClearButtonCliked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components;

public class SelectedItemChipClient : ComponentBase
{
    /// <summary>
    /// Called if the clear button is cliked.
    /// </summary>
    [Parameter] public EventCallback OnClearButtonCliked { get; set; }
    [Parameter] public string? Text { get; init; }

    /// <summary>
    /// This function handles the event if the clear button was cliked.
    /// </summary>
    private async Task Clear()
    {
        // If no parent handler is bound, InvokeAsync completes without doing anything.
        await OnClearButtonCliked.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers 0 to 10 identify each call site so the renderer can diff frames
        // between renders, so they must stay constant and unique when this method is edited.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-inline-flex py-5");
        // This valueless attribute is the CSS isolation scope, which lets this component's scoped
        // styles match the div.
        builder.AddAttribute(2, "b-p44ld7fcpc");

        builder.OpenComponent<MudChip<string>>(3);
        builder.AddComponentParameter(4, "Class", "py-5 selected-chip");
        // The handler covers the whole chip, so clicking the text or the icon also triggers Clear.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(chipContent =>
        {
            // The icon is raw markup, so it repeats the scope attribute by hand to keep the scoped
            // styles on it.
            chipContent.AddMarkupContent(7, "<div class=\"x-icon mr-3\" b-p44ld7fcpc></div>\r\n        ");

            chipContent.OpenComponent<CytavanPlainText>(8);
            chipContent.AddAttribute(9, "ChildContent", (RenderFragment)(textContent =>
            {
                textContent.AddContent(10, Text);
            }));
            chipContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
