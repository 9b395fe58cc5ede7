/*
 * Shows a looping, autoplaying loading animation inside a div whose width is capped at Size
 * pixels.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.FrontendComponents.Components;

public class CytavanLoading : ComponentBase
{
    [Parameter]
    public int Size { get; set; } = 100;

    [Parameter]
    public string Style { get; init; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Style is appended after the width rule, so it should hold complete declarations. With
        // Size 60 and Style "margin:auto;" the result is "max-width:60px;margin:auto;", and a null
        // Style leaves just the width.
        __builder.AddAttribute(1, "style", $"max-width:{Size}px;" + Style);
        __builder.AddMarkupContent(2, "<dotlottie-player src=\"/animations/general-loading-animation.json\" background=\"transparent\" speed=\"1\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>");
        __builder.CloseElement();
    }
}
