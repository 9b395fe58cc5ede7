/*
 * Wraps a MudBlazor checkbox so that the caller's class and label are shown around the control
 * rather than by it. OnParametersSet saves the class and label, clears them on the base, and sets
 * the unchecked colour and both icons. BuildRenderTree then draws a flex div with the saved class,
 * the base checkbox inside it, and the saved label as plain text beside it. The render reads
 * fields that OnParametersSet fills, so it relies on that step running first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cytavan.FrontendComponents.Components;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components
{
    public class CytavanCheckbox<T> : MudCheckBox<T>
    {
        private string _checkboxWrapperClass { get; set; }
        private string _checkboxLabel { get; set; }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            _checkboxWrapperClass = base.Class;
            _checkboxLabel = base.Label;

            // Clearing these keeps the base checkbox from drawing its own label and class, so each
            // shows once: on the wrapper div and in the text next to the box.
            base.Class = null;
            base.Label = null;

            base.UncheckedColor = Color.Tertiary;

            base.UncheckedIcon =
"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"18\" width=\"18\" x=\"3\" y=\"3\"/></g></g>";
            base.CheckedIcon =
"<svg version=\"1.1\" id=\"Layer_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\r\n\t viewBox=\"0 0 192 192\" style=\"enable-background:new 0 0 192 192;\" xml:space=\"preserve\">\r\n<style type=\"text/css\">\r\n\t.st0{fill:#FFFFFF;}\r\n\t.st1{fill:#101B3B;}\r\n</style>\r\n<rect class=\"st0\" x=\"24px\" y=\"24px\" width=\"144\" height=\"144\"/>\r\n<path class=\"st1\" d=\"M92.4,131.5L56.9,99.1c-4.4-4-4.7-10.9-0.8-15.2c4-4.4,10.9-4.7,15.2-0.8l20.3,18.4L125,68.3\r\n\tc4.2-4.2,11-4.2,15.2,0c4.2,4.2,4.2,11,0,15.2C140.3,83.6,92.4,131.5,92.4,131.5z\"/>\r\n</svg>";
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // The caller's class sits between the layout classes and cytavan-checkbox, so all
            // three apply to the same row.
            __builder.AddAttribute(1, "class", $"d-flex flex-row align-center {_checkboxWrapperClass} cytavan-checkbox");
            // The base checkbox renders inside the still-open div and before the label component,
            // which places the box to the left of its text.
            base.BuildRenderTree(__builder);
            
            __builder.OpenComponent<CytavanPlainText>(2);
            __builder.AddComponentParameter(3, "Class", "ml-2");
            __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(5, _checkboxLabel);
            }));
            __builder.CloseComponent();

            __builder.CloseElement();
        }
    }
}
