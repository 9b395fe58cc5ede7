/*
 * Tells the user that a voucher is invalid. It shows a localized bold heading, the caller-supplied
 * Description and two buttons, OK and get-premium, inside a CytavanOverlay body. OK closes through
 * the inherited CloseAsync. The premium button only raises OnGetPremiumClicked and leaves closing
 * to whoever handles that callback. The overlay's close button reports through the inherited
 * OnOverlayClose, and the CytavanOverlay instance is captured into the inherited _overlay field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Overlays;

public class InvalidVoucherOverlay : OverlayComponent
{
    /// <summary>
    /// Nullable; when no description is passed, the message text component renders with no text.
    /// </summary>
    [Parameter]
    public string? Description { get; set; }

    /// <summary>
    /// If this is left unbound it is a default EventCallback, and invoking it does nothing, so the
    /// premium button then has no effect.
    /// </summary>
    [Parameter]
    public EventCallback OnGetPremiumClicked { get; set; }

    [Inject]
    private IStringLocalizer<InvalidVoucherOverlay> _localizer { get; init; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment title = titleBuilder =>
        {
            titleBuilder.OpenElement(9, "b");
            // The heading comes from the localizer, not from a parameter, so every instance shows
            // the same header.
            titleBuilder.AddContent(10, _localizer["invalidvoucher_header"].Value);
            titleBuilder.CloseElement();
        };

        // The message fragment is the ChildContent of the second CytavanPlainText; unlike the
        // heading it carries no Typo parameter.
        RenderFragment message = messageBuilder => messageBuilder.AddContent(15, Description);

        RenderFragment body = bodyBuilder =>
        {
            bodyBuilder.OpenComponent<CytavanPlainText>(5);
            bodyBuilder.AddComponentParameter(6, "Typo", Typo.h3);
            bodyBuilder.AddComponentParameter(7, "Class", "invalid-voucher-overlay__title");
            bodyBuilder.AddAttribute(8, "ChildContent", title);
            bodyBuilder.CloseComponent();
            bodyBuilder.AddMarkupContent(11, "\r\n\r\n        ");

            bodyBuilder.OpenComponent<CytavanPlainText>(12);
            bodyBuilder.AddComponentParameter(13, "Class", "invalid-voucher-overlay__message");
            bodyBuilder.AddAttribute(14, "ChildContent", message);
            bodyBuilder.CloseComponent();
            bodyBuilder.AddMarkupContent(16, "\r\n\r\n        ");

            // Both buttons sit inside one div with the btns class so they share that container's
            // styling.
            bodyBuilder.OpenElement(17, "div");
            bodyBuilder.AddAttribute(18, "class", "invalid-voucher-overlay__btns");

            bodyBuilder.OpenComponent<CytavanButton>(19);
            bodyBuilder.AddComponentParameter(20, "Text", _localizer["general_ok_button_text"].Value);
            bodyBuilder.AddComponentParameter(21, "TextColor", "var(--tertiary-btn-color)");
            bodyBuilder.AddComponentParameter(22, "Variant", Variant.Outlined);
            bodyBuilder.AddComponentParameter(23, "Color", Color.Surface);
            bodyBuilder.AddComponentParameter(24, "Class", "invalid-voucher-overlay__ok-btn");
            // OK closes the overlay through the inherited CloseAsync, which is the same path the
            // overlay's close button takes through OnOverlayClose.
            bodyBuilder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            bodyBuilder.CloseComponent();
            bodyBuilder.AddMarkupContent(26, "\r\n\r\n            ");

            bodyBuilder.OpenComponent<CytavanButton>(27);
            bodyBuilder.AddComponentParameter(28, "Text", _localizer["premium_btn"].Value);
            bodyBuilder.AddComponentParameter(29, "TextColor", "var(--premium-btn-color)");
            bodyBuilder.AddComponentParameter(30, "Padding", "0 40px");
            bodyBuilder.AddComponentParameter(31, "IconClass", "crown-icon");
            bodyBuilder.AddComponentParameter(32, "IsClient", true);
            bodyBuilder.AddComponentParameter(33, "Variant", Variant.Filled);
            bodyBuilder.AddComponentParameter(34, "Color", Color.Secondary);
            bodyBuilder.AddComponentParameter(35, "Class", "get-premium-btn");
            // The lambda adapts the argument-less EventCallback parameter to the MouseEventArgs
            // callback the button expects. The overlay is not closed here.
            bodyBuilder.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGetPremiumClicked.InvokeAsync()));
            bodyBuilder.CloseComponent();

            bodyBuilder.CloseElement();
        };

        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "invalid-voucher-overlay z-100");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(4, "Body", body);
        // Sequence 37 continues past the numbers used inside the body fragment, so every frame in
        // this component has its own number.
        builder.AddComponentReferenceCapture(37, overlay => _overlay = (CytavanOverlay)overlay);
        builder.CloseComponent();
    }
}
