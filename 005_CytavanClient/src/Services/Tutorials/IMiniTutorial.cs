using Microsoft.JSInterop;
using Cytavan.Client.Data.Objects.ClientTour;

namespace Cytavan.Client.Services.Tutorials;

/// <summary>
/// A short tour over one page that MiniTutorialOverlay walks through step by step.
/// </summary>
public interface IMiniTutorial
{
    Task<List<ClientTourStep>> GetAllStepsAsync();

    Task<ClientTourStep?> GetCurrentStepAsync();

    Task<ClientTourStep?> GetNextStepAsync(bool forward);

    Task SetStepAsync(IJSRuntime jsRuntime);

    Task FinishAsync(IJSRuntime jsRuntime);
}
