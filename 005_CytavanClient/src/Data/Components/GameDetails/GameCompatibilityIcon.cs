/*
 * Renders an empty, aria-hidden span whose classes select a compatibility icon: CssModifier
 * "may-work" with UseCurrentColor true gives "game-compatibility-icon
 * game-compatibility-icon--may-work game-compatibility-icon--current-color"; when it is false,
 * only a trailing space follows the modifier.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Cytavan.Client.Data.Components.GameDetails;

public class GameCompatibilityIcon : ComponentBase
{
    [Parameter]
    public string CssModifier { get; set; } = string.Empty;

    [Parameter]
    public bool UseCurrentColor { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "game-compatibility-icon game-compatibility-icon--" + CssModifier + " " + (UseCurrentColor ? "game-compatibility-icon--current-color" : null));
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.AddAttribute(3, "b-1brovhrz9j");
        builder.CloseElement();
    }
}
