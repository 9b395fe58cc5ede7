/*
 * Shows a modal notice whose title and HTML body come from localization keys, with a single OK
 * button that closes the notice and links to ReturnUrl. The caller passes the two keys to
 * OpenAsync, which stores them, opens the inner CytavanOverlay and re-renders so the new text
 * appears. BuildRenderTree writes that overlay by hand and captures the rendered instance into
 * _overlay, which OpenAsync and CloseAsync then drive.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Overlays;

public  class BannedFromForumOverlay : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    
    /// <summary>
    /// Replaced by the instance captured during rendering, so OpenAsync and CloseAsync reach the
    /// overlay in the render tree only after the first render.
    /// </summary>
    protected CytavanOverlay _overlay = new CytavanOverlay();
    
    [Parameter] public string ReturnUrl { get; init; } = string.Empty;
    
    /// <summary>
    /// Localization keys, not display text; both stay null until OpenAsync sets them.
    /// </summary>
    private string _headerErrorFieldname { get; set; }
    private string _contentErrorFieldname { get; set; }
    
    
    /// <summary>
    /// Stores the keys before opening, so the StateHasChanged re-render reads the new keys.
    /// </summary>
    public async Task OpenAsync(string headerErrorFieldname, string contentErrorFieldname)
    {
        _headerErrorFieldname = headerErrorFieldname;
        _contentErrorFieldname = contentErrorFieldname;
        await _overlay.OpenAsync();
        StateHasChanged();
    }
    
    public async Task CloseAsync()
    {
        await _overlay.CloseAsync();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanOverlay>(0);
        // No close button is shown, so the OK button is the only way out of this overlay.
        builder.AddComponentParameter(1, "EnableCloseButton", false);
        builder.AddComponentParameter(2, "Class", "game-request-failed-overlay");
        builder.AddComponentParameter(3, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<CytavanPlainText>(4);
            body.AddComponentParameter(5, "Typo", Typo.h4);
            body.AddComponentParameter(6, "Class", "game-request-failed-overlay__title");
            body.AddComponentParameter(7, "Style", "color: #E75151");
            body.AddComponentParameter(8, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(9, "b");
                // A null key falls back to the empty key, because the localizer indexer is never
                // given null.
                title.AddContent(10, _localizer[_headerErrorFieldname ?? ""].Value);
                title.CloseElement();
            }));
            body.CloseComponent();

            body.OpenComponent<CytavanPlainText>(12);
            body.AddComponentParameter(13, "Class", "game-request-failed-overlay__message");
            body.AddComponentParameter(14, "ChildContent", (RenderFragment)(message =>
            {
                // Wrapped in MarkupString, so the resource text is inserted as HTML rather than
                // escaped, and the resource can carry tags.
                message.AddContent(15, new MarkupString(_localizer[_contentErrorFieldname ?? ""].Value));
            }));
            body.CloseComponent();

            body.OpenElement(17, "div");
            body.AddAttribute(18, "class", "game-request-failed-overlay__btns");
            body.OpenComponent<CytavanButton>(19);
            body.AddComponentParameter(20, "Text", _localizer["general_ok_button_text"].Value);
            body.AddComponentParameter(21, "Color", Color.Primary);
            body.AddComponentParameter(22, "Variant", Variant.Filled);
            body.AddComponentParameter(23, "TextColor", "var(--primary-btn-color)");
            // The button gets both an Href and an OnClick, so clicking it closes the overlay and
            // also links to ReturnUrl.
            body.AddComponentParameter(24, "Href", ReturnUrl);
            body.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            body.AddComponentParameter(26, "Class", "ml-2");
            body.CloseComponent();
            body.CloseElement();
        }));
        // Stores the CytavanOverlay that Blazor actually renders, replacing the instance created
        // in the field initializer.
        builder.AddComponentReferenceCapture(27, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
