/*
 * Drives a step-by-step mini tutorial shown in a full-screen MudOverlay. It loads the step list
 * and the current step from an IMiniTutorial and lists every step with a filled or outlined
 * marker. It expands the text of the current step and offers a Next, Finish or Close button
 * depending on progress. Visibility is owned here through OpenAsync and CloseAsync, which also
 * raise OnOverlayOpen and OnOverlayClose for the parent. The button handlers advance or finish the
 * tutorial through IMiniTutorial and the JS runtime, and the component re-renders after each one
 * because the callbacks use it as receiver.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.ClientTour;
using Cytavan.Client.Services.Tutorials;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Overlays;

public class MiniTutorialOverlay : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// A bare attribute added to every element rendered here, so that scoped stylesheet selectors
    /// carrying this attribute apply to them.
    /// </summary>
    private const string CssScope = "b-qfy012p4za";

    [Parameter, EditorRequired]
    public required IMiniTutorial Tutorial { get; set; }

    [Parameter]
    public EventCallback OnOverlayOpen { get; init; }

    [Parameter]
    public EventCallback OnOverlayClose { get; init; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; } = null!;

    [Inject]
    private IStringLocalizer _localizer { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    /// <summary>
    /// Starts empty rather than null because the component can render before OnInitializedAsync has
    /// finished loading the steps.
    /// </summary>
    private List<ClientTourStep> _steps { get; set; } = [];


    private bool _isVisible;
    /// <summary>
    /// Set once the Finish button is pressed. From then on every step shows as completed, and the
    /// footer offers Home and Close instead of Next or Finish.
    /// </summary>
    private bool _tutorialFinished;

    /// <summary>
    /// With no steps loaded and no current step both sides are -1, so an empty tutorial counts as
    /// being on its last step.
    /// </summary>
    private bool _isLastStep => _currentStepIndex == _steps.Count - 1;
    private ClientTourStep? _currentStep { get; set; }
    /// <summary>
    /// StepNumber is compared directly with list positions, here and in _isLastStep, so steps are
    /// expected to be numbered from zero in list order. A null step maps to -1, which means no step
    /// is current.
    /// </summary>
    private int _currentStepIndex => _currentStep?.StepNumber ?? -1;

    /// <summary>
    /// Steps are loaded first and the current step second; both come from the tutorial object
    /// rather than from parameters.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _steps = await Tutorial.GetAllStepsAsync();
        _currentStep = await Tutorial.GetCurrentStepAsync();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Calls made while the overlay is already visible return early, so OnOverlayOpen fires once
    /// per opening.
    /// </summary>
    public async Task OpenAsync()
    {
        if (_isVisible)
        {
            return;
        }
        _isVisible = true;
        await OnOverlayOpen.InvokeAsync();
    }

    /// <summary>
    /// The flag is cleared before the awaits, so a second call made while this one is still running
    /// returns early. The tutorial is finished and OnOverlayClose is raised at most once per
    /// opening.
    /// </summary>
    public async Task CloseAsync()
    {
        if (!_isVisible)
        {
            return;
        }
        _isVisible = false;
        await Tutorial.FinishAsync(_jsRuntime);
        await OnOverlayClose.InvokeAsync();
    }

    /// <summary>
    /// The new step comes from GetNextStepAsync. For example, if it returns step 1 of 3, step 0
    /// turns filled, step 1 shows its text, and the Next label receives 2 and 3.
    /// </summary>
    private async Task NextButtonClickAsync()
    {
        _currentStep = await Tutorial.GetNextStepAsync(true);
        await Tutorial.SetStepAsync(_jsRuntime);
    }

    /// <summary>
    /// Clearing _currentStep sets the index to -1 so no step is expanded, while _tutorialFinished
    /// fills every marker. The overlay stays open to show the completed state and the Close button.
    /// The analytics event is sent after the state changes.
    /// </summary>
    private async Task FinishButtonClickAsync()
    {
        await Tutorial.FinishAsync(_jsRuntime);
        _tutorialFinished = true;
        _currentStep = null;
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGameDetails, MatomoEventConstants.EventActionMiniTutorialCompleted);
    }

    /// <summary>
    /// Finishes the tutorial and navigates to /home without changing _isVisible or raising
    /// OnOverlayClose.
    /// </summary>
    private async Task HomeButtonClickAsync()
    {
        await Tutorial.FinishAsync(_jsRuntime);
        _navigationManager.NavigateTo("/home");
    }

    /// <summary>
    /// Runs FinishAsync whenever the component is disposed, even if CloseAsync or the Finish button
    /// has already called it.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await Tutorial.FinishAsync(_jsRuntime);
        GC.SuppressFinalize(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header, step list and footer are built as one fragment and passed to MudOverlay as
        // ChildContent, so they render only inside the overlay.
        RenderFragment content = container =>
        {
            container.OpenElement(8, "div");
            container.AddAttribute(9, "class", "mini-tutorial-container");
            container.AddAttribute(10, CssScope);

            RenderHeader(container);
            container.AddMarkupContent(25, "\r\n\r\n            ");

            RenderSteps(container);
            container.AddMarkupContent(49, "\r\n\r\n            ");

            RenderFooter(container);

            container.CloseElement();
        };

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, CssScope);
        builder.OpenComponent<MudOverlay>(2);
        // Both the active class and Visible follow _isVisible. ZIndex 5000 and Absolute false keep
        // the overlay above the page and spanning the viewport rather than its container.
        builder.AddComponentParameter(3, "Class", "tutorialOverlay " + (_isVisible ? "active" : ""));
        builder.AddComponentParameter(4, "Visible", _isVisible);
        builder.AddComponentParameter(5, "ZIndex", 5000);
        builder.AddComponentParameter(6, "Absolute", false);
        builder.AddAttribute(7, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        RenderFragment headerText = text => text.AddContent(17, _localizer["game_mini_tutorial_header"].Value);

        RenderFragment closeIcon = icon =>
        {
            icon.OpenComponent<MudIcon>(23);
            icon.AddComponentParameter(24, "Icon", "tour-overlay-close-icon");
            icon.CloseComponent();
        };

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "header-container");
        builder.AddAttribute(13, CssScope);

        builder.OpenComponent<CytavanPlainText>(14);
        builder.AddComponentParameter(15, "Typo", Typo.h3);
        builder.AddAttribute(16, "ChildContent", headerText);
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\r\n                ");

        builder.OpenComponent<MudButton>(19);
        builder.AddComponentParameter(20, "Class", "close-overlay-button");
        // The header close button goes through CloseAsync, so closing also finishes the tutorial.
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        builder.AddAttribute(22, "ChildContent", closeIcon);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderSteps(RenderTreeBuilder builder)
    {
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "steps-container");
        builder.AddAttribute(28, CssScope);

        // Every pass reuses the same sequence numbers, so the renderer matches step elements by
        // their position in the list. The fragments capture step, which is a fresh variable on
        // each foreach iteration, so each fragment shows its own step.
        foreach (var step in _steps)
        {
            // Example with steps 0, 1 and 2 and current index 1: step 0 is completed (filled
            // marker, finished class), step 1 is current and expanded, and step 2 is neither.
            // After Finish, all three count as completed.
            bool isCompleted = step.StepNumber < _currentStepIndex || _tutorialFinished;
            bool isCurrent = step.StepNumber == _currentStepIndex;

            RenderFragment stepTitle = title => title.AddContent(43, step.OverlayTitle);
            // OverlayText is inserted as raw HTML through MarkupString; a null text becomes an
            // empty string.
            RenderFragment stepText = text => text.AddContent(48, new MarkupString(step.OverlayText ?? string.Empty));

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "step");
            builder.AddAttribute(31, CssScope);

            builder.OpenElement(32, "img");
            builder.AddAttribute(33, "src", "/images/icons/game-details/" + (isCompleted ? "ellipsis_filled" : "ellipsis_outlined") + ".svg");
            builder.AddAttribute(34, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n                        ");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "step-text-container");
            builder.AddAttribute(38, CssScope);

            builder.OpenComponent<CytavanPlainText>(39);
            builder.AddComponentParameter(40, "Typo", Typo.inherit);
            builder.AddComponentParameter(41, "Class", isCompleted ? "finished" : "");
            builder.AddAttribute(42, "ChildContent", stepTitle);
            builder.CloseComponent();

            // Only the current step renders its text; the other steps show just their title.
            if (isCurrent)
            {
                builder.OpenComponent<CytavanPlainText>(44);
                builder.AddComponentParameter(45, "Typo", Typo.inherit);
                builder.AddComponentParameter(46, "Class", "current");
                builder.AddAttribute(47, "ChildContent", stepText);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "footer-container");
        builder.AddAttribute(52, CssScope);

        // The home button appears only after finishing and is rendered before the action button
        // container.
        if (_tutorialFinished)
        {
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "home-icon-btn");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HomeButtonClickAsync));
            builder.AddAttribute(56, CssScope);
            builder.AddMarkupContent(57, "<div class=\"icon\" " + CssScope + "></div>");
            builder.CloseElement();
        }

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "button-container");
        builder.AddAttribute(60, CssScope);

        // Exactly one action button is rendered: Close after finishing, Finish on the last step,
        // and Next otherwise.
        if (_tutorialFinished)
        {
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.AddAttribute(63, CssScope);
            builder.AddContent(64, _localizer["game_mini_tutorial_button_close"].Value);
            builder.CloseElement();
        }
        else if (_isLastStep)
        {
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FinishButtonClickAsync));
            builder.AddAttribute(67, CssScope);
            // The Finish label receives the step count as its format argument, for example 3 for
            // three steps.
            builder.AddContent(68, _localizer["game_mini_tutorial_button_finish", _steps.Count].Value);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextButtonClickAsync));
            builder.AddAttribute(71, CssScope);
            // The Next label receives the one-based position and the total, so index 0 of 3 passes
            // 1 and 3.
            builder.AddContent(72, _localizer["game_mini_tutorial_button_next", _currentStepIndex + 1, _steps.Count].Value);
            builder.CloseElement();
        }

        // Closes button-container first and then footer-container.
        builder.CloseElement();
        builder.CloseElement();
    }
}
