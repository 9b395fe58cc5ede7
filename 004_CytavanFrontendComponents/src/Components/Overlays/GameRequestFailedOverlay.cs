/*
 * Shows a closable modal error notice whose title, HTML message and buttons come from localization
 * keys and an optional redirect target. SetContents is called first and sets the stored keys and
 * URL; it does not re-render. OpenAsync then opens the captured CytavanOverlay and re-renders.
 * BuildRenderTree reads the stored state on each render and picks one of two button layouts from
 * whether a redirect URL is set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Constants;

namespace Cytavan.FrontendComponents.Components.Overlays;

public class GameRequestFailedOverlay : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    
    protected CytavanOverlay _overlay = new CytavanOverlay();
    
    /// <summary>
    /// The defaults hold until SetContents accepts a replacement, and SetContents never resets
    /// them.
    /// </summary>
    private string _headerErrorFieldName { get; set; } = Cytavan.Models.Constants.ErrorConstants.DefaultErrorHeader;
    private string _contentErrorFieldName { get; set; } = Cytavan.Models.Constants.ErrorConstants.DefaultError;


    private string _redirectUrl { get; set; }

    /// <summary>
    /// The two key arguments are checked separately. Each key that is rejected leaves the key
    /// stored earlier in place, whereas the redirect URL is always overwritten.
    /// </summary>
    public void SetContents(string headerErrorFieldName, string contentErrorFieldName, string redirectURL = null)
    {
        // The key is accepted only when its localized value converts to a non-blank string, so a
        // key that yields empty or whitespace text cannot replace the stored title key.
        if (!string.IsNullOrWhiteSpace(_localizer[headerErrorFieldName]))
        {
            _headerErrorFieldName = headerErrorFieldName;
        }

        if (!string.IsNullOrWhiteSpace(_localizer[contentErrorFieldName]))
        {
            _contentErrorFieldName = contentErrorFieldName;
        }

        // Empty or whitespace input is normalized to null, because the render branch tests only
        // for null. For example, passing " " gives the single OK-button layout.
        if (string.IsNullOrWhiteSpace(redirectURL))
        {
            _redirectUrl = null;
        }
        else
        {
            _redirectUrl = redirectURL;
        }

    }

    /// <summary>
    /// Opens the overlay and re-renders; call SetContents before this so the new text is shown.
    /// </summary>
    public async Task OpenAsync()
    {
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
        // Unlike the other overlay, this one keeps the overlay's own close button.
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "game-request-failed-overlay");
        builder.AddComponentParameter(3, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<CytavanPlainText>(4);
            body.AddComponentParameter(5, "Typo", Typo.h3);
            body.AddComponentParameter(6, "Class", "game-request-failed-overlay__title");
            body.AddComponentParameter(7, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(8, "b");
                title.AddContent(9, _localizer[_headerErrorFieldName].Value);
                title.CloseElement();
            }));
            body.CloseComponent();

            body.OpenComponent<CytavanPlainText>(11);
            body.AddComponentParameter(12, "Class", "game-request-failed-overlay__message");
            body.AddComponentParameter(13, "ChildContent", (RenderFragment)(message =>
            {
                // Rendered as raw HTML from the resource, not escaped.
                message.AddContent(14, new MarkupString(_localizer[_contentErrorFieldName].Value));
            }));
            body.CloseComponent();

            body.OpenElement(16, "div");
            body.AddAttribute(17, "class", "game-request-failed-overlay__btns");
            // A redirect URL gives two buttons, Cancel and an action link. Without one, a single
            // OK button is shown.
            if (_redirectUrl != null)
            {
                body.OpenComponent<CytavanButton>(18);
                body.AddComponentParameter(19, "Class", "mobile-full-width-btn");
                body.AddComponentParameter(20, "Variant", Variant.Outlined);
                body.AddComponentParameter(21, "Text", _localizer["general_cancel_btn"].Value);
                body.AddComponentParameter(22, "TextColor", "var(--tertiary-btn-color)");
                // Cancel only closes the overlay and does not navigate.
                body.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                body.CloseComponent();

                body.OpenComponent<CytavanButton>(24);
                body.AddComponentParameter(25, "Class", "mobile-full-width-btn");
                body.AddComponentParameter(26, "Variant", Variant.Filled);
                // The action label's key is the content key with "_button" appended. For example,
                // content key "x" looks up "x_button", so each error message needs its own button
                // resource.
                body.AddComponentParameter(27, "Text", _localizer[_contentErrorFieldName + "_button"].Value);
                // This button has an Href but no OnClick, so following the link does not call
                // CloseAsync.
                body.AddComponentParameter(28, "Href", _redirectUrl);
                body.AddComponentParameter(29, "Color", Color.Primary);
                body.AddComponentParameter(30, "TextColor", "var(--primary-btn-color)");
                body.CloseComponent();
            }
            else
            {
                body.OpenComponent<CytavanButton>(31);
                body.AddComponentParameter(32, "Class", "mobile-full-width-btn");
                body.AddComponentParameter(33, "Variant", Variant.Filled);
                body.AddComponentParameter(34, "Text", _localizer["general_ok_button_text"].Value);
                body.AddComponentParameter(35, "Color", Color.Primary);
                body.AddComponentParameter(36, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                body.CloseComponent();
            }
            body.CloseElement();
        }));
        // Captures the rendered overlay instance so that OpenAsync and CloseAsync act on the
        // overlay shown in the render tree.
        builder.AddComponentReferenceCapture(38, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
