/*
 * Renders a small help icon that shows the Hint text in a tooltip placed above it. The icon comes
 * from the Icon parameter, which defaults to inline SVG path markup. The tooltip body wraps Hint
 * in a CytavanPlainText with caption typography. The wrapper div, the tooltip anchor and the
 * tooltip body are each built as nested render fragments handed to MudTooltip.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components;

public class CytavanHint : ComponentBase
{
    [Parameter]
    public string Hint { get; init; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "cytavan-hint-wrapper");
        // The valueless attribute ties the component's scoped CSS to this element, and it is
        // repeated on every element opened here.
        __builder.AddAttribute(2, "b-dqmbzujv9s");
        __builder.OpenComponent<MudTooltip>(3);
        __builder.AddComponentParameter(4, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::MudBlazor.Placement.Top));
        // ChildContent is what MudTooltip anchors to: a div holding the icon, with tabindex 0 so
        // the hint can also be reached with the Tab key.
        __builder.AddAttribute(5, "ChildContent", new RenderFragment((__builder2) => {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "tabindex", "0");
            __builder2.AddAttribute(8, "class", "ml-2 icon-outline");
            __builder2.AddAttribute(9, "b-dqmbzujv9s");
            // Icon is rendered by MudIcon, which accepts SVG markup or a CSS class value.
            __builder2.OpenComponent<MudIcon>(21);
            __builder2.AddComponentParameter(22, "Icon", Icon);
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }
        ));
        __builder.AddAttribute(13, "TooltipContent", (RenderFragment)((__builder2) => {
            __builder2.OpenElement(14, "div");
            __builder2.AddAttribute(15, "class", "hint-text");
            __builder2.AddAttribute(16, "b-dqmbzujv9s");
            __builder2.OpenComponent<CytavanPlainText>(17);
            __builder2.AddComponentParameter(18, "Typo", RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.caption));
            __builder2.AddAttribute(19, "ChildContent", (RenderFragment)((__builder3) => {
                // AddContent with a string writes it as text, so markup inside Hint is shown
                // literally rather than parsed, and a null Hint gives an empty tooltip body.
                __builder3.AddContent(20, Hint);
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    /// <summary>
    /// The default holds only path elements with no outer svg element. A caller that passes its own
    /// Icon replaces it for that instance only.
    /// </summary>
    [Parameter]
    public string Icon { get; init; } = """<path d="M0 0h24v24H0V0z" fill="none"/><path d="M11 18h2v-2h-2v2zm1-16C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm0-14c-2.21 0-4 1.79-4 4h2c0-1.1.9-2 2-2s2 .9 2 2c0 2-3 1.75-3 5h2c0-2.25 3-2.5 3-5 0-2.21-1.79-4-4-4z"/>""";
}
