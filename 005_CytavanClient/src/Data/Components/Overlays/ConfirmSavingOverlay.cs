/*
 * Asks the user in an overlay whether to save or discard pending changes, showing a title and two
 * buttons. The parent supplies the two callbacks either as parameters or through the two setter
 * methods. Each button first awaits the inherited CloseAsync and then invokes its callback. The
 * free-trial overlays also use this class's localizer type as the source of their resource
 * strings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Overlays;

public class ConfirmSavingOverlay : OverlayComponent
{
    [Inject]
    private IStringLocalizer<ConfirmSavingOverlay> _localizer { get; init; } = null!;

    [Parameter]
    public EventCallback OnSaveChangesClicked { get; set; }

    [Parameter]
    public EventCallback OnDiscardChangesClicked { get; set; }

    /// <summary>
    /// Lets code that holds a reference to this overlay assign the discard callback directly,
    /// replacing any previous value. The delegate is wrapped with this component as the receiver,
    /// so invoking it is dispatched through this component.
    /// </summary>
    public void SetDiscardChangesEvent(Func<Task> func)
    {
        OnDiscardChangesClicked = EventCallback.Factory.Create(this, func);
    }

    /// <summary>
    /// Does the same as SetDiscardChangesEvent, but for the save callback.
    /// </summary>
    public void SetSaveChangesEvent(Func<Task> func)
    {
        OnSaveChangesClicked = EventCallback.Factory.Create(this, func);
    }

    /// <summary>
    /// The close is awaited before the save callback, so the callback starts only after CloseAsync
    /// has finished.
    /// </summary>
    private async Task SaveChangesAsync()
    {
        await CloseAsync();
        await OnSaveChangesClicked.InvokeAsync();
    }

    private async Task DiscardChangesAsync()
    {
        await CloseAsync();
        await OnDiscardChangesClicked.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Literal sequence numbers must stay unique and in source order for Blazor's render-tree
        // diffing to match frames between renders.
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "confirm-saving-overlay z-100");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(4, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<CytavanPlainText>(5);
            body.AddComponentParameter(6, "Typo", Typo.h3);
            body.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(8, "b");
                // The title is added as plain content, so it is HTML-encoded, unlike text wrapped
                // in MarkupString.
                content.AddContent(9, _localizer["confirmsaving_text"].Value);
                content.CloseElement();
            }));
            body.CloseComponent();
            body.AddMarkupContent(10, "\r\n\r\n        ");

            body.OpenElement(11, "div");
            body.AddAttribute(12, "class", "mt-9 d-flex flex-row justify-center confirm-saving-overlay__buttons");

            body.OpenComponent<CytavanButton>(13);
            // The outlined discard button sits on the left and leads to the discard callback.
            body.AddComponentParameter(14, "Text", _localizer["discard_changes_btn"].Value);
            body.AddComponentParameter(15, "TextColor", "var(--tertiary-btn-color)");
            body.AddComponentParameter(16, "Variant", Variant.Outlined);
            body.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DiscardChangesAsync));
            body.AddComponentParameter(18, "Class", "mr-2");
            body.CloseComponent();
            body.AddMarkupContent(19, "\r\n\r\n            ");

            body.OpenComponent<CytavanButton>(20);
            // The filled primary button triggers saving, but its label comes from the general OK
            // key rather than a save-specific one.
            body.AddComponentParameter(21, "Text", _localizer["general_ok_button_text"].Value);
            body.AddComponentParameter(22, "TextColor", "var(--primary-btn-color)");
            body.AddComponentParameter(23, "Color", Color.Primary);
            body.AddComponentParameter(24, "Variant", Variant.Filled);
            body.AddComponentParameter(25, "Class", "ml-2");
            body.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveChangesAsync));
            body.CloseComponent();

            body.CloseElement();
        }));
        // Captures the rendered CytavanOverlay instance into the inherited _overlay field.
        builder.AddComponentReferenceCapture(27, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
