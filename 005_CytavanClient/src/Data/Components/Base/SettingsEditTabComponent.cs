/*
 * Declares the contract for editable settings tabs: subclasses report unsaved changes, save or
 * discard them, and redirect after saving to NavigationUrlAfterSaving, which falls back to the
 * current URI.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Data.Components.Base;

public abstract class SettingsEditTabComponent : SettingsTabComponent
{
    [Inject]
    public NavigationManager? Navigation { get; init; }
    
    private string? _navigationUrlAfterSaving = null;

    public string NavigationUrlAfterSaving
    {
        // Navigation is injected, so the fallback relies on injection having run before this
        // getter is read.
        get => _navigationUrlAfterSaving ?? Navigation!.Uri;
        set => _navigationUrlAfterSaving = value;
    }

    public bool IsContextInitialized { get; protected set; }

    public abstract bool IsContextModified { get; }
    public abstract Task<bool> SaveChangesAsync();
    public abstract void DiscardChanges();
}
