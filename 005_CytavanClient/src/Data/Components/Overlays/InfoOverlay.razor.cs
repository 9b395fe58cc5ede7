/*
 * Shows a modal info message made of a bold heading from Message, a block of Text below it and a
 * localized OK button, all placed in the Body slot of a CytavanOverlay. The OK button and the
 * overlay's own close button both lead to members this class inherits from OverlayComponent
 * (CloseAsync and OnOverlayClose). The rendered CytavanOverlay instance is stored in the inherited
 * _overlay field so the base class can reach it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Overlays;

public class InfoOverlay : OverlayComponent
{
    [Parameter]
    public string Message { get; init; } = default!;

    [Parameter]
    public string Text { get; init; } = default!;

    [Inject]
    private IStringLocalizer<InfoOverlay> _localizer { get; init; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The heading fragment wraps Message in a b element and is passed to the first
        // CytavanPlainText as its ChildContent.
        RenderFragment title = titleBuilder =>
        {
            titleBuilder.OpenElement(9, "b");
            titleBuilder.AddContent(10, Message);
            titleBuilder.CloseElement();
        };

        RenderFragment text = textBuilder => textBuilder.AddContent(17, Text);

        RenderFragment body = bodyBuilder =>
        {
            bodyBuilder.OpenComponent<CytavanPlainText>(5);
            bodyBuilder.AddComponentParameter(6, "Typo", Typo.h3);
            bodyBuilder.AddComponentParameter(7, "Class", "info-overlay__title");
            bodyBuilder.AddAttribute(8, "ChildContent", title);
            bodyBuilder.CloseComponent();
            bodyBuilder.AddMarkupContent(11, "\r\n        <br>\r\n        ");

            bodyBuilder.OpenComponent<CytavanPlainText>(12);
            bodyBuilder.AddComponentParameter(13, "Typo", Typo.body2);
            bodyBuilder.AddComponentParameter(14, "Class", "info-overlay__text");
            bodyBuilder.AddComponentParameter(15, "Style", "display: block;");
            bodyBuilder.AddAttribute(16, "ChildContent", text);
            bodyBuilder.CloseComponent();
            bodyBuilder.AddMarkupContent(18, "\r\n        ");

            bodyBuilder.OpenComponent<CytavanButton>(19);
            // The button label is looked up through the injected localizer on every render rather
            // than being cached.
            bodyBuilder.AddComponentParameter(20, "Text", _localizer["general_ok_button_text"].Value);
            bodyBuilder.AddComponentParameter(21, "TextColor", "var(--primary-btn-color)");
            bodyBuilder.AddComponentParameter(22, "Variant", Variant.Filled);
            bodyBuilder.AddComponentParameter(23, "Color", Color.Primary);
            bodyBuilder.AddComponentParameter(24, "Class", "mt-8");
            bodyBuilder.AddComponentParameter(25, "Padding", "5px 50px");
            // Passing this as the receiver makes this component re-render once the inherited
            // CloseAsync finishes.
            bodyBuilder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            bodyBuilder.CloseComponent();
        };

        // Sequence numbers are fixed per source position and distinct across this builder and the
        // nested fragments, so the renderer can diff one render against the next.
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "info-overlay z-100");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(4, "Body", body);
        // The reference capture has to come after every parameter of the CytavanOverlay frame,
        // because Blazor only accepts attributes directly after a component frame. Moving it above
        // them throws at render time.
        builder.AddComponentReferenceCapture(27, overlay => _overlay = (CytavanOverlay)overlay);
        builder.CloseComponent();
    }
}
