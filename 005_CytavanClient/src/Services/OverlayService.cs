using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cytavan.Client.Services;

/// <summary>
/// PriorityQueue dequeues the lowest priority value first. At most one overlay is returned per
/// FinishRegistration.
/// </summary>
public class OverlayService : IOverlayService
{
    private readonly PriorityQueue<(ICytavanOverlay overlay, Func<Task<bool>> precondition, bool showOnlyOnStartup), uint> _availableOverlays = new();
    private readonly SemaphoreSlim _ctsLock = new(1, 1);

    private bool _canShowOverlays = false;
    private bool _hasOneTimeOverlayShown = false;

    /// <summary>
    /// Gets an overlay if a precondition is satisfied. After an overlay was returned, further calls return null until the registration is finished again.
    /// </summary>
    public async Task<ICytavanOverlay?> GetOverlayAsync()
    {
        if (!_canShowOverlays)
        {
            return null;
        }

        // Checked again under the lock, because another caller may have taken an overlay while
        // this one waited.
        await _ctsLock.WaitAsync();

        try
        {
            if (!_canShowOverlays)
            {
                return null;
            }

            var temp = new List<((ICytavanOverlay overlay, Func<Task<bool>> precondition, bool showOnlyOnStartup), uint)>();

            while (_availableOverlays.TryDequeue(out var element, out var priority))
            {
                // Once any overlay has been shown, startup-only overlays are dequeued without
                // being re-added, so they are removed for good.
                if (_hasOneTimeOverlayShown)
                {
                    if (element.showOnlyOnStartup)
                    {
                        continue;
                    }
                }

                // Preconditions run one at a time while the lock is held.
                if (await element.precondition())
                {
                    // Overlays whose preconditions failed go back into the queue; the returned
                    // overlay is removed.
                    _availableOverlays.EnqueueRange(temp);

                    _hasOneTimeOverlayShown = true;
                    _canShowOverlays = false;

                    return element.overlay;
                }
                else
                {
                    temp.Add((element, priority));
                }
            }

            // Restore queue if no overlay was shown
            _availableOverlays.EnqueueRange(temp);
        }
        finally
        {
            _ctsLock.Release();
        }

        return null;
    }

    /// <summary>
    /// Registers a new overlay to be shown with priority, and optional showOnlyOnStartup
    /// </summary>
    public void RegisterOverlay(ICytavanOverlay overlay, uint priority, Func<Task<bool>>? precondition = null, bool showOnlyOnStartup = true)
    {
        // With no precondition given, the overlay is always eligible.
        precondition ??= async () => { return await Task.FromResult(true); };

        _availableOverlays.Enqueue((overlay, precondition, showOnlyOnStartup), priority);
    }

    /// <summary>
    /// After the registration is finalized, calling GetOverlayAsync will return a fitting overlay.
    /// </summary>
    public void FinishRegistration()
    {
        _canShowOverlays = true;
    }

    /// <summary>
    /// Removes the registered overlays and stops returning valid overlays.
    /// </summary>
    public void Clear()
    {
        _availableOverlays.Clear();
        _canShowOverlays = false;
    }

    /// <summary>
    /// Clears the overlays and resets the state of one time overlays. Useful for re-registering the entire overlay service.
    /// </summary>
    public void Reset()
    {
        Clear();
        _hasOneTimeOverlayShown = false;
    }
}
