/*
 * Renders a game request's state as a chip. A focusable wrapper div holds a MudChip that carries
 * the whole model as its Value. Inside the chip, a flat MudPaper shows a colored dot followed by
 * the state's display text. The dot's class and color and the text are all read from Model inside
 * the nested fragments, so Model must be set before the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cytavan.FrontendComponents.Helpers;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Chips;

public class GameRequestStateChip : ComponentBase
{
    [Inject]
    private EnumDisplayHelper? _enumDisplayHelper { get; init; }
    
    [Parameter]
    public ComponentsModels.GameRequestStateChipModel Model { get; set; }
    [Parameter]
    public string? ChipStyles { get; set; }
    [Parameter] 
    public bool Disabled { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "game-request-chip-wrapper");
        // A tabindex of 0 puts the wrapper in the keyboard tab order at its natural position.
        builder.AddAttribute(2, "tabindex", "0");
        builder.AddAttribute(3, "b-psh8xjy50n");
        builder.OpenComponent<MudChip<object>>(4);
        builder.AddComponentParameter(5, "Disabled", Disabled);
        builder.AddComponentParameter(6, "Value", Model);
        builder.AddComponentParameter(7, "Style", ChipStyles);
        builder.AddComponentParameter(8, "Class", "mud-chip-status-filter");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(chipBuilder =>
        {
            chipBuilder.OpenComponent<MudPaper>(10);
            chipBuilder.AddComponentParameter(11, "Elevation", 0);
            chipBuilder.AddComponentParameter(12, "Class", "chip-content");
            chipBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenElement(14, "div");
                // The enum name is lowercased into a second class, so a member named Open gives
                // "mud-chip-item-dot open".
                paperBuilder.AddAttribute(15, "class", "mud-chip-item-dot " + Model.State.ToString().ToLower());
                // Color is inserted unchanged, so a null Color leaves just "background-color: ".
                paperBuilder.AddAttribute(16, "style", "background-color: " + Model.Color);
                paperBuilder.AddAttribute(17, "b-psh8xjy50n");
                paperBuilder.CloseElement();
                paperBuilder.AddMarkupContent(18, "\r\n            ");
                paperBuilder.OpenComponent<CytavanPlainText>(19);
                paperBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    // If the helper was not injected, the null-conditional yields null and no text
                    // is added.
                    textBuilder.AddContent(21, _enumDisplayHelper?.GameRequestStatesToString(Model.State));
                }));
                paperBuilder.CloseComponent();
            }));
            chipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
