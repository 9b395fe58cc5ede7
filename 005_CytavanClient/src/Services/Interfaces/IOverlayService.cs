using Cytavan.FrontendComponents.Components.Interfaces;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>Picks at most one registered overlay to show, by priority and precondition.</summary>
public interface IOverlayService
{
    Task<ICytavanOverlay?> GetOverlayAsync();
    void RegisterOverlay(ICytavanOverlay overlay, uint priority, Func<Task<bool>>? precondition = null, bool showOnlyOnStartup = true);
    void FinishRegistration();
    void Clear();
    void Reset();
}
