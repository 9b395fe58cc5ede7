/*
 * Renders a ticket's state as a chip with the same dot-and-label layout as the game request chip,
 * but with no Disabled parameter and no focusable wrapper. MudChip receives the whole model as its
 * Value. Inside, an extra div holds a MudPaper laid out as a centered flex row, which draws a dot
 * classed by the ticket state and colored by Model.Color, then the state's display text from
 * EnumDisplayHelper. Model is read inside the nested fragments without a null check, so it must be
 * set before render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;

namespace Cytavan.FrontendComponents.Components.Chips;

public class TicketStateChip : ComponentBase
{
    /// <summary>
    /// Removes the MudPaper's own background and makes it fill the chip's width.
    /// </summary>
    private const string ChipContentStyles = "background:none; width: 100%;";
    
    [Inject]
    public EnumDisplayHelper EnumDisplayHelper { get; init; }
    
    [Parameter]
    public ComponentsModels.TicketStateChipModel Model { get; set; }
    [Parameter]
    public string? ChipStyles { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ticket-chip-wrapper");
        builder.AddAttribute(2, "b-6r7bkcmjid");
        builder.OpenComponent<MudChip<object>>(3);
        builder.AddComponentParameter(4, "Value", Model);
        builder.AddComponentParameter(5, "Style", ChipStyles);
        builder.AddComponentParameter(6, "Class", "mud-chip-status-filter");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(chipBuilder =>
        {
            chipBuilder.OpenElement(8, "div");
            chipBuilder.AddAttribute(9, "b-6r7bkcmjid");
            chipBuilder.OpenComponent<MudPaper>(10);
            chipBuilder.AddComponentParameter(11, "Elevation", 0);
            chipBuilder.AddComponentParameter(12, "Class", "d-flex flex-row justify-center align-center");
            chipBuilder.AddComponentParameter(13, "Style", ChipContentStyles);
            chipBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenElement(15, "div");
                // For a state member named Closed, the class becomes "mud-chip-item-dot closed",
                // giving the stylesheet a per-state hook.
                paperBuilder.AddAttribute(16, "class", "mud-chip-item-dot " + Model.TicketState.ToString().ToLower());
                paperBuilder.AddAttribute(17, "style", "background-color: " + Model.Color);
                paperBuilder.AddAttribute(18, "b-6r7bkcmjid");
                paperBuilder.CloseElement();
                paperBuilder.AddMarkupContent(19, "\r\n                ");
                paperBuilder.OpenComponent<CytavanPlainText>(20);
                paperBuilder.AddComponentParameter(21, "Class", "state-text");
                paperBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    // Although the property is declared non-nullable, the call goes through ?., so
                    // an unset helper produces no text instead of throwing.
                    textBuilder.AddContent(23, EnumDisplayHelper?.TicketStatesToString(Model.TicketState));
                }));
                paperBuilder.CloseComponent();
            }));
            chipBuilder.CloseComponent();
            chipBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
