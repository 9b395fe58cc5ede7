using System.Globalization;

namespace Cytavan.Client.Settings;

/// <summary>
/// Global settings for the localizer
/// </summary>
public static class LocalizerSettings
{
    /// <summary>
    /// Default culture for the application
    /// </summary>
    public static readonly CultureInfo DefaultCulture = new("en");

    /// <summary>
    /// Check to determine if culture should be changed
    /// Empty string will always change culture
    /// </summary>
    public static readonly string LanguageCheckExpression = string.Empty;

    /// <summary>
    /// List of cultures that are supported for localization
    /// </summary>
    public static readonly List<CultureInfo> SupportedLanguages = [];

    /// <summary>
    /// Cookie name used to store current culture
    /// </summary>
    public static readonly string CookieName = "CYTAVAN.Culture";
}
