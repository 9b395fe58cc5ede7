/*
 * Identifiers of the application settings tabs, plus the CSS class that marks the active tab.
 */
namespace Cytavan.Client.Data.Constants;

public static class ApplicationSettingsTabsConstants
{
    public const string LanguageTab = ("language-tab");
    public const string SkinTab = ("skin-tab");
    public const string SoundsTab = ("sounds-tab");
    public const string SynchronizeTab = ("synchronize-tab");
    public const string AdvancedTab = ("advanced-tab");
    /// <summary>
    /// Unlike the other identifiers, this one is camel-cased, so any matching string must use
    /// exactly this spelling.
    /// </summary>
    public const string PatchNotesTab = ("patchNotes-tab");
    public const string LegalTab = ("legal-tab");
    public const string AboutTab = ("about-tab");

    /// <summary>
    /// Same value as ProfileSettingsTabsConstants.ActiveTabClass.
    /// </summary>
    public const string ActiveTabClass = "active-setting-tab";
}
