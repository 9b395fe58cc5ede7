/*
 * Renders a compatibility indicator for one game on one platform: a button whose icon reflects the
 * platform's patch status, and a native HTML popover with a localized title and description.
 * OnParametersSetAsync resolves the state and texts, and BuildRenderTree then emits the trigger
 * and popover, or nothing for the up-to-date state. Pointer and focus events on both elements
 * update two shared flags. Showing goes straight through JavaScript interop. Hiding is deferred by
 * a short cancellable delay, so that moving from the trigger into the popover, or tabbing between
 * them, keeps the popover open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Components.GameDetails;

/// <summary>
/// Displays the compatibility state of a game for a platform, with an explaining popover.
/// </summary>
public class GameCompatibilityStatus : ComponentBase, IDisposable
{
    /// <summary>
    /// Grace period before hiding. For example, leaving the button starts a 150 ms delay, and
    /// entering the popover within that time cancels the hide.
    /// </summary>
    private const int HideDelayMilliseconds = 150;

    /// <summary>
    /// Makes anchor and popover ids unique when several instances are on one page.
    /// </summary>
    private readonly string _instanceId = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Belongs to the newest pending hide, and is cleared by that hide's own finally block before
    /// disposal, so it never refers to a disposed source.
    /// </summary>
    private CancellationTokenSource? _hidePopoverCancellation;
    private bool _hasFocusWithin;
    private bool _hasPointerWithin;
    private ElementReference _popover;
    private ElementReference _trigger;

    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = null!;

    [Parameter]
    public required GameDetailsModel Game { get; set; }

    [Parameter]
    public required GamePlatformDto Platform { get; set; }

    /// <summary>
    /// Placeholder until OnParametersSetAsync replaces it on the first parameter set.
    /// </summary>
    private GameCompatibilityState CurrentState = GameCompatibilityStates.GetState(PatchUpdateStatus.Green);
    private string CurrentLabel = string.Empty;
    private string CurrentDescription = string.Empty;

    /// <summary>
    /// The CSS anchor name links the popover's position-anchor to the trigger's anchor-name.
    /// </summary>
    private string _anchorName => $"--game-compatibility-status-trigger-{_instanceId}";
    /// <summary>
    /// Referenced by the trigger's popovertarget, so the button toggles this popover natively.
    /// </summary>
    private string _popoverId => $"game-compatibility-status-{Platform.Id}-{_instanceId}";

    protected override async Task OnParametersSetAsync()
    {
        // A platform with no entry in PlatformUpdates is treated as Green (up to date).
        CurrentState = GameCompatibilityStates.GetState(Game.PlatformUpdates.GetValueOrDefault((GamePlatforms)Platform.Id, PatchUpdateStatus.Green));
        // The state supplies resource keys, and both texts are localized again each time
        // parameters change.
        CurrentLabel = _localizer[CurrentState.LabelKey];
        CurrentDescription = _localizer[CurrentState.DescriptionKey];

        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // An up-to-date state renders no markup at all, so the event handlers below never fire for
        // it.
        if (CurrentState == GameCompatibilityStates.UpToDate)
            return;

        BuildTrigger(builder);
        BuildPopover(builder);
    }

    private void BuildTrigger(RenderTreeBuilder builder)
    {
        // The trigger uses sequence numbers 0–15 and the popover uses 20–45, so each render
        // position keeps a stable number for diffing.
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "game-compatibility-status__trigger");
        builder.AddAttribute(3, "style", $"anchor-name: {_anchorName};");
        builder.AddAttribute(4, "aria-label", CurrentLabel);
        builder.AddAttribute(5, "popovertarget", _popoverId);
        builder.AddAttribute(6, "popovertargetaction", "toggle");
        // Stops clicks and key presses on the trigger from bubbling to enclosing elements.
        builder.AddEventStopPropagationAttribute(7, "onclick", true);
        builder.AddEventStopPropagationAttribute(8, "onkeydown", true);
        builder.AddAttribute(9, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, PointerEnteredAsync));
        builder.AddAttribute(10, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, PointerLeftAsync));
        builder.AddAttribute(11, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, TriggerFocusedAsync));
        builder.AddAttribute(12, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, FocusLeftAsync));
        builder.AddElementReferenceCapture(13, reference => _trigger = reference);

        builder.OpenComponent<GameCompatibilityIcon>(14);
        builder.AddComponentParameter(15, "CssModifier", CurrentState.CssModifier);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildPopover(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "id", _popoverId);
        builder.AddAttribute(22, "class", $"game-compatibility-status__popover game-compatibility-status__popover--{CurrentState.CssModifier}");
        builder.AddAttribute(23, "style", $"position-anchor: {_anchorName};");
        builder.AddAttribute(24, "popover", "auto");
        builder.AddEventStopPropagationAttribute(25, "onclick", true);
        builder.AddEventStopPropagationAttribute(26, "onkeydown", true);
        builder.AddAttribute(27, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, PointerEnteredAsync));
        builder.AddAttribute(28, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, PointerLeftAsync));
        // Uses focusin and focusout rather than focus and blur, so focus moving to any element
        // inside the popover counts.
        builder.AddAttribute(29, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, PopoverFocused));
        builder.AddAttribute(30, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, FocusLeftAsync));
        builder.AddElementReferenceCapture(31, reference => _popover = reference);

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "game-compatibility-status__surface");

        builder.OpenComponent<GameCompatibilityIcon>(34);
        builder.AddComponentParameter(35, "CssModifier", CurrentState.CssModifier);
        builder.AddComponentParameter(36, "UseCurrentColor", true);
        builder.CloseComponent();

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "game-compatibility-status__content");

        builder.OpenElement(39, "span");
        builder.AddAttribute(40, "class", "game-compatibility-status__title");
        builder.OpenElement(41, "b");
        builder.AddContent(42, CurrentLabel);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(43, "span");
        builder.AddAttribute(44, "class", "game-compatibility-status__description");
        builder.AddContent(45, CurrentDescription);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task PointerEnteredAsync()
    {
        _hasPointerWithin = true;

        await ShowPopoverAsync();
    }

    private async Task PointerLeftAsync()
    {
        _hasPointerWithin = false;

        await HidePopoverIfInactiveAfterDelayAsync();
    }

    private async Task TriggerFocusedAsync()
    {
        _hasFocusWithin = true;
        CancelScheduledHide();

        // Hands both element references to the JavaScript function. Unlike pointer entry, it does
        // not go through ShowPopoverAsync.
        await _jsRuntime.InvokeVoidAsync("ShowPopoverOnKeyboardFocus", _popover, _trigger);
    }

    /// <summary>
    /// Focus inside the popover only cancels a pending hide, because the popover is already
    /// showing.
    /// </summary>
    private void PopoverFocused()
    {
        _hasFocusWithin = true;
        CancelScheduledHide();
    }

    private async Task FocusLeftAsync()
    {
        _hasFocusWithin = false;

        await HidePopoverIfInactiveAfterDelayAsync();
    }

    private async Task ShowPopoverAsync()
    {
        CancelScheduledHide();

        await _jsRuntime.InvokeVoidAsync("ShowPopover", _popover, _trigger);
    }

    private async Task HidePopoverIfInactiveAfterDelayAsync()
    {
        // If the pointer or focus is still on either element, no hide is scheduled.
        if (_hasPointerWithin || _hasFocusWithin)
            return;

        // Cancels any earlier pending hide, so only the latest one can close the popover.
        CancelScheduledHide();

        CancellationTokenSource cancellation = new();
        _hidePopoverCancellation = cancellation;

        try
        {
            await Task.Delay(HideDelayMilliseconds, cancellation.Token);

            // The flags are checked again, because an enter or focus event during the delay may
            // have set them without reaching this call's token.
            if (_hasPointerWithin || _hasFocusWithin)
                return;

            await _jsRuntime.InvokeVoidAsync("HidePopover", _popover);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // A newer call may already have stored its own source, and only the matching source is
            // cleared.
            if (ReferenceEquals(_hidePopoverCancellation, cancellation))
            {
                _hidePopoverCancellation = null;
            }

            cancellation.Dispose();
        }
    }

    private void CancelScheduledHide()
    {
        _hidePopoverCancellation?.Cancel();
    }

    public void Dispose()
    {
        // Cancelling makes any pending delay throw, so HidePopover is not invoked after the
        // component is gone.
        CancelScheduledHide();
        GC.SuppressFinalize(this);
    }
}
