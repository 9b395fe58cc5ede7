/*
 * Shows a confirm-email notice inside a CytavanOverlay: a bold localized header, a localized
 * message and a filled OK button. The close callback and CloseAsync are inherited from
 * OverlayComponent. The reference capture stores the rendered overlay in the inherited _overlay
 * field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;


namespace Cytavan.Client.Data.Components.Overlays;


public class ConfirmEmailOverlay : OverlayComponent
{
    /// <summary>
    /// Resolves the header, message and button captions by key on every render.
    /// </summary>
    [Inject]
    private IStringLocalizer<ConfirmEmailOverlay> _localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "confirm-email-overlay");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(4, "Body", (RenderFragment)BuildBody);
        // After rendering, Blazor assigns the live CytavanOverlay instance here, so later open or
        // close calls act on the displayed overlay.
        builder.AddComponentReferenceCapture(23, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Passed as the Body fragment, so it has its own builder. Its sequence numbers only need to
    /// stay unique and unchanged within this fragment for Blazor's diffing.
    /// </summary>
    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.h3);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(8, "b");
            content.AddContent(9, _localizer["confirmemail_header"].Value);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(11);
        builder.AddComponentParameter(12, "Class", "confirm-email-overlay__message");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            content.AddContent(14, _localizer["confirmemail_text"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<CytavanButton>(16);
        builder.AddComponentParameter(17, "Text", _localizer["general_ok_button_text"].Value);
        builder.AddComponentParameter(18, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(19, "Variant", Variant.Filled);
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "Class", "mt-6");
        // Clicking OK runs the inherited CloseAsync. Because the callback's receiver is this
        // component, it re-renders after the handler finishes.
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        builder.CloseComponent();
    }
}
