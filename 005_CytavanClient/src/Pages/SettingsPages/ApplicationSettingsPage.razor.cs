using Cytavan.Client.Data.Components.Settings.Application;

namespace Cytavan.Client.Pages.SettingsPages;

/// <summary>
///     Global application state manager.
///     Holds state for specific settings tabs and global application state.
/// </summary>
public record ApplicationSettingsStateManager
{
    /// <summary>
    ///     Current language settings
    /// </summary>
    public LanguageTab LanguageTab { get; set; } = new();

    /// <summary>
    ///     Current skin settings
    /// </summary>
    public SkinTab SkinTab { get; set; } = new();

    /// <summary>
    ///     Current legal settings
    /// </summary>
    public LegalTab LegalTab { get; set; } = new();

    /// <summary>
    ///     Current sounds settings
    /// </summary>
    public SoundsTab SoundsTab { get; set; } = new();

    /// <summary>
    ///     Current synchronization settings
    /// </summary>
    public SynchronizeTab SynchronizeTab { get; set; } = new();

    /// <summary>
    ///     Current advanced settings
    /// </summary>
    public AdvancedTab AdvancedTab { get; set; } = new();

    /// <summary>
    ///     Boolean that indicates if the state has values that differ from the current saved state
    /// </summary>
    public bool IsContextModified =>
        AdvancedTab.IsContextModified
        || SynchronizeTab.IsContextModified
        || SoundsTab.IsContextModified
        || LanguageTab.IsContextModified
        || SkinTab.IsContextModified
        || LegalTab.IsContextModified;

    /// <summary>
    ///     Saves all changes made to the state.
    /// </summary>
    public async Task<bool> SaveAllAsync()
    {
        // Starts true, so when no tab is modified nothing is saved and the call reports success.
        var result = true;
        // A tab is saved only if it has pending changes and every earlier save succeeded. After
        // the first failure the later tabs are skipped and keep their pending changes, while tabs
        // already saved stay saved. The order of these lines sets which tabs are tried first.
        if (AdvancedTab.IsContextModified && result) result = await AdvancedTab.SaveChangesAsync();
        if (SynchronizeTab.IsContextModified && result) result = await SynchronizeTab.SaveChangesAsync();
        if (SoundsTab.IsContextModified && result) result = await SoundsTab.SaveChangesAsync();
        if (LanguageTab.IsContextModified && result) result = await LanguageTab.SaveChangesAsync();
        if (SkinTab.IsContextModified && result) result = await SkinTab.SaveChangesAsync();
        if (LegalTab.IsContextModified && result) result = await LegalTab.SaveChangesAsync();
        // False means the failed tab and any later modified tabs still hold unsaved changes.
        return result;
    }

    /// <summary>
    ///     Discards all changes made to the state.
    /// </summary>
    public void DiscardAllAsync()
    {
        // Every tab is reset, whether or not it reports changes.
        AdvancedTab.DiscardChanges();
        SynchronizeTab.DiscardChanges();
        LanguageTab.DiscardChanges();
        SkinTab.DiscardChanges();
        LegalTab.DiscardChanges();
        SoundsTab.DiscardChanges();
    }
}

/// <summary>
///     Represents an application tab.
///     Is used to define the tabs in the application settings page.
/// </summary>
public record ApplicationTab(
    /// <summary>
    ///     Title of the tab.
    /// </summary>
    string Title,
    /// <summary>
    ///     Index of the tab.
    ///     Must be unique, used for tab identification.
    /// </summary>
    string Index);
