/*
 * Renders a MudBlazor button wrapped in a styled div, with optional image icons before and after a
 * text label. OnParametersSetAsync runs before each render and turns the parameters into inline
 * style strings and extra HTML attributes. BuildRenderTree then passes those results, along with
 * the inherited MudButton parameters, to an inner MudButton. The Attributes dictionary is changed
 * in place on each parameter pass, so values added in one pass are still there in the next.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytavan.FrontendComponents.Components
{
    /// <summary>
    /// Derives from MudButton so it accepts the usual button parameters, but draws its own div and
    /// a nested MudButton rather than the base markup.
    /// </summary>
    public class CytavanButton : MudButton
    {
        [Parameter]
        public string Text { get; init; }
        [Parameter]
        public string? CytavanIcon { get; init; }
        [Parameter]
        public string? CytavanEndIcon { get; init; }
        [Parameter]
        public string? Width { get; init; }
        [Parameter]
        public string? ImageAltText { get; init; }
        [Parameter]
        public string TextColor { get; init; } = "#FFFFFF";
        [Parameter]
        public string Padding { get; init; } = "5px 40px";
        [Parameter]
        public string? DivStyle { get; init; }
        [Parameter]
        public string? DivClass { get; init; }
        [Parameter]
        public bool IsClient { get; init; } = false;
        [Parameter]
        public bool? IsTabbable { get; init; }
        [Parameter]
        public Dictionary<string,object> Attributes { get; set; } = new();


        /// <summary>
        /// Inline style for the inner button, rebuilt from scratch on each parameter pass.
        /// </summary>
        private string? _buttonStyles { get; set; }
        private string? _iconStyles { get; set; }
        private string? _endIconStyles { get; set; }

        /// <summary>
        /// The base call runs first so the inherited parameters are settled before they are read
        /// during rendering.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {

            await base.OnParametersSetAsync();

            // With the defaults and Width "100%", this gives "color: #FFFFFF; padding: 5px
            // 40px;width: 100%;". When Width is null, nothing is appended.
            _buttonStyles = $"color: {TextColor}; padding: {Padding};";
            _buttonStyles += Width != null ? "width: " + Width + ";" : "";
            if (CytavanIcon == null)
            {
                _iconStyles = "display: none;";
            }
            if(CytavanEndIcon == null)
            {
                _endIconStyles = "display: none;";
            }


            // The ContainsKey check prevents Add from throwing a duplicate-key exception on later
            // parameter passes. It also leaves any aria-label the caller supplied unchanged.
            if (Text != null && !Attributes.ContainsKey("aria-label"))
            {
                Attributes.Add("aria-label", Text);
            }

            // The button is only marked with role "button" when it has an Href, which is the case
            // where it renders as a link.
            if (Href != null && !Attributes.ContainsKey("role"))
            {
                Attributes.Add("role","button");
            }

            // True maps to tabindex 0 and false to -1. The indexer is used because it overwrites
            // an existing value where Add would throw.
            if (IsTabbable.HasValue)
            {
                Attributes["tabindex"] = IsTabbable.Value ? 0 : -1;
            }
            else
            {
                // Removing the key when IsTabbable is null stops a tabindex from an earlier pass
                // from staying on the element.
                Attributes.Remove("tabindex");
            }

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The wrapper div takes only DivStyle and DivClass. The button's own Class and Style
            // go to the inner MudButton instead.
            builder.AddAttribute(1, "style", DivStyle);
            builder.AddAttribute(2, "class", DivClass);
            builder.OpenComponent<MudButton>(3);
            builder.AddComponentParameter(4, "IconClass", IconClass);
            builder.AddComponentParameter(5, "Style", _buttonStyles);
            builder.AddComponentParameter(6, "Disabled", Disabled);
            builder.AddComponentParameter(7, "Variant", Variant);
            builder.AddComponentParameter(8, "Class", Class);
            builder.AddComponentParameter(9, "Href", Href);
            builder.AddComponentParameter(10, "Color", Color);
            // Wraps the inherited OnClick with this component as receiver, so a click also
            // re-renders this component.
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddComponentParameter(12, "StartIcon", StartIcon);
            builder.AddComponentParameter(13, "Target", Target);
            builder.AddComponentParameter(14, "ButtonType", ButtonType);
            builder.AddComponentParameter(15, "UserAttributes", Attributes);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                // IsClient takes precedence: a div styled by IconClass is shown and CytavanIcon
                // is ignored.
                if (IsClient)
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", IconClass + " cytavan-button-icon");
                    content.CloseElement();
                }
                else if (CytavanIcon != null)
                {
                    content.OpenComponent<MudImage>(2);
                    content.AddComponentParameter(3, "Src", CytavanIcon);
                    content.AddComponentParameter(4, "Class", "button-icon-height");
                    content.AddComponentParameter(5, "Style", _iconStyles);
                    content.AddComponentParameter(6, "Alt", ImageAltText);
                    content.AddComponentParameter(7, "Width", (int?)20);
                    content.AddComponentParameter(8, "Height", (int?)20);
                    content.CloseComponent();
                }

                // The label span is always rendered. When Text is null, the span is simply empty.
                content.OpenElement(9, "span");
                content.AddAttribute(10, "class", "cytavan-button-label-text");
                content.AddContent(11, Text);
                content.CloseElement();

                if (CytavanEndIcon != null)
                {
                    content.OpenComponent<MudImage>(12);
                    content.AddComponentParameter(13, "Src", CytavanEndIcon);
                    content.AddComponentParameter(14, "Class", "button-icon-height");
                    content.AddComponentParameter(15, "Style", _endIconStyles);
                    // The start icon and end icon share the same ImageAltText.
                    content.AddComponentParameter(16, "Alt", ImageAltText);
                    content.AddComponentParameter(17, "Width", (int?)20);
                    content.AddComponentParameter(18, "Height", (int?)20);
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
