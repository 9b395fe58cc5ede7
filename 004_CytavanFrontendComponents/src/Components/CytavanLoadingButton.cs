/*
 * Shows either the caller's own button or, while Loading is true, a disabled filled CytavanButton
 * labelled with the localized loading_button_loading string. Class, Width, DivStyle and DivClass
 * are forwarded only to that loading button, so they have no effect on ButtonTemplate, and the
 * caller styles its template itself. Changing Loading swaps the whole rendered content between the
 * two.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components;

public class CytavanLoadingButton : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    
    [Parameter]
    public RenderFragment ButtonTemplate { get; init; }
    
    [Parameter]
    public bool Loading { get; init; }
    
    [Parameter]
    public string Class { get; init; }
    
    [Parameter]
    public string Width { get; init; }
    
    [Parameter]
    public string DivStyle {get; init;}
    
    [Parameter]
    public string DivClass {get; init;}

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Loading)
        {
            __builder.OpenComponent<CytavanButton>(0);
            // The same localized string is passed both as Text and as child content, and which one
            // appears is decided by CytavanButton.
            __builder.AddComponentParameter(1, "Text", RuntimeHelpers.TypeCheck<System.String>(_localizer["loading_button_loading"]));
            __builder.AddComponentParameter(2, "TextColor", RuntimeHelpers.TypeCheck<System.String>("#0B1632"));
            __builder.AddComponentParameter(3, "Color", RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
            __builder.AddComponentParameter(4, "Variant", RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled));
            // The button is disabled so the loading placeholder cannot be clicked while Loading
            // stays true.
            __builder.AddComponentParameter(5, "Disabled", true);
            __builder.AddComponentParameter(6, "Class", RuntimeHelpers.TypeCheck<System.String>(Class));
            __builder.AddComponentParameter(7, "Width", RuntimeHelpers.TypeCheck<System.String>(Width));
            __builder.AddComponentParameter(8, "DivStyle", RuntimeHelpers.TypeCheck<System.String>(DivStyle));
            __builder.AddComponentParameter(9, "DivClass", RuntimeHelpers.TypeCheck<System.String>(DivClass));
            __builder.AddAttribute(10, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(11, "div");
                __builder2.AddAttribute(12, "class", "d-flex flex-row align-center");
                __builder2.AddContent(13, _localizer["loading_button_loading"]);
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        else
        {
            // A null ButtonTemplate renders nothing, so the button is absent when not loading
            // unless the caller supplies one.
            __builder.AddContent(14, ButtonTemplate);
        }
    }
}
