/*
 * Shows a confirmation overlay that asks the user whether to remove a vote. The parent opens it
 * with OpenAsync. The outlined button only closes it, while the filled button runs UnvoteAsync,
 * which closes the overlay and then raises OnVoteRemoved so the parent carries out the removal.
 * During rendering, _overlay is replaced by the captured CytavanOverlay instance, so open and
 * close calls reach the rendered overlay only after the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Overlays;

public class GameRequestUnvoteOverlay : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; } = default!;

    [Parameter] public EventCallback OnVoteRemoved { get; set; }

    protected CytavanOverlay _overlay = new();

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

    /// <summary>
    /// The overlay is closed before the callback runs, so the confirmation disappears while the
    /// parent's removal is still in progress. If the callback throws, the overlay is already
    /// closed.
    /// </summary>
    private async Task UnvoteAsync()
    {
        await _overlay.CloseAsync();
        await OnVoteRemoved.InvokeAsync();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "game-request-unvote-overlay");
        builder.AddAttribute(3, "Body", (RenderFragment)BuildBody);
        // The reference capture swaps the placeholder field for the rendered overlay instance.
        builder.AddComponentReferenceCapture(4, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h3);
        builder.AddComponentParameter(2, "Class", "game-request-unvote-overlay__title");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "b");
            // The title is wrapped in MarkupString, so markup in the localized value is rendered
            // as HTML. The message text below is added as a plain string and is encoded.
            content.AddContent(1, new MarkupString((string)_localizer["game_request_unvote_overlay_title"]));
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Class", "game-request-unvote-overlay__message");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, (string)_localizer["game_request_unvote_overlay_text"])));
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "game-request-unvote-overlay__btns");

        builder.OpenComponent<CytavanButton>(9);
        builder.AddComponentParameter(10, "Text", (string)_localizer["game_request_unvote_overlay_no_btn"]);
        builder.AddComponentParameter(11, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(12, "Variant", Variant.Outlined);
        builder.AddComponentParameter(13, "Class", "mobile-full-width-btn");
        builder.AddComponentParameter(14, "Width", "100%");
        // The refusal button only closes the overlay and does not raise OnVoteRemoved.
        builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        builder.CloseComponent();

        builder.OpenComponent<CytavanButton>(16);
        builder.AddComponentParameter(17, "Text", (string)_localizer["game_request_unvote_overlay_unvote_btn"]);
        builder.AddComponentParameter(18, "Color", Color.Primary);
        builder.AddComponentParameter(19, "Variant", Variant.Filled);
        builder.AddComponentParameter(20, "TextColor", "var(--primary-btn-color)");
        // The confirm button is the only path that raises OnVoteRemoved.
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UnvoteAsync));
        builder.AddComponentParameter(22, "Width", "100%");
        builder.AddComponentParameter(23, "Class", "mobile-full-width-btn");
        builder.CloseComponent();

        builder.CloseElement();
    }
}
