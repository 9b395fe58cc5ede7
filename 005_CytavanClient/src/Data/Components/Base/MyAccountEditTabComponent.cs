/*
 * Base for account tabs whose edits can be saved or discarded, where each subclass reports unsaved
 * changes and whether its context is initialized, and supplies a post-save target URL.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Data.Components.Base;
public abstract class MyAccountEditTabComponent : MyAccountTabComponent
{
    [Inject]
    public NavigationManager Navigation { get; init; }

    public abstract bool IsContextModified { get; }
    public abstract Task<bool> SaveChangesAsync();
    public abstract void DiscardChanges();

    private string? _navigationUrlAfterSaving;
    public string NavigationUrlAfterSaving
    {
        // The backing field stays null until assigned, so reading this first returns
        // Navigation.Uri, the page currently shown.
        get => _navigationUrlAfterSaving ?? Navigation.Uri;
        set => _navigationUrlAfterSaving = value;
    }

    public bool IsContextInitialized { get; protected set; } = false;
}
