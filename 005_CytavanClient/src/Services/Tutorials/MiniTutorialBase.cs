using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Objects.ClientTour;

namespace Cytavan.Client.Services.Tutorials;

/// <summary>
/// Step handling shared by the mini tutorials: the subclass names its steps (keyed by StepNumber, from 0), this
/// fills in their localized texts and highlights the current one through the JS functions ClientTour.setStep and
/// ClientTour.finish, as the client tour does.
/// </summary>
public abstract class MiniTutorialBase(IStringLocalizer localizer) : IMiniTutorial
{
    private int _currentStepNumber;

    public bool IsActive { get; private set; }

    protected abstract Dictionary<int, ClientTourStep> Steps { get; }

    public Task<List<ClientTourStep>> GetAllStepsAsync()
    {
        var steps = Steps;
        return Task.FromResult(steps.Values.OrderBy(s => s.StepNumber).Select(s => Localize(s, steps.Count)).ToList());
    }

    public Task<ClientTourStep?> GetCurrentStepAsync()
    {
        var steps = Steps;
        return Task.FromResult(steps.TryGetValue(_currentStepNumber, out var step) ? Localize(step, steps.Count) : null);
    }

    /// <summary>Moves one step forward or back, staying within the first and the last step.</summary>
    public Task<ClientTourStep?> GetNextStepAsync(bool forward)
    {
        _currentStepNumber = Math.Clamp(_currentStepNumber + (forward ? 1 : -1), 0, Math.Max(0, Steps.Count - 1));
        return GetCurrentStepAsync();
    }

    public async Task StartAsync(IJSRuntime jsRuntime)
    {
        IsActive = true;
        _currentStepNumber = 0;
        await SetStepAsync(jsRuntime);
    }

    /// <summary>Highlights the current step's elements; does nothing while the tutorial is not active.</summary>
    public async Task SetStepAsync(IJSRuntime jsRuntime)
    {
        if (IsActive && await GetCurrentStepAsync() is { } step)
            await jsRuntime.InvokeVoidAsync("ClientTour.setStep", step);
    }

    /// <summary>Clears the highlight; may run more than once.</summary>
    public virtual async Task FinishAsync(IJSRuntime jsRuntime)
    {
        IsActive = false;
        await jsRuntime.InvokeVoidAsync("ClientTour.finish");
    }

    private ClientTourStep Localize(ClientTourStep step, int count)
    {
        step.OverlayTitle ??= localizer[step.OverlayTitleTextblock];
        step.OverlayText ??= localizer[step.OverlayTextTextblock];
        step.StepProgress = count > 1 ? step.StepNumber * 100 / (count - 1) : 100;
        return step;
    }
}
