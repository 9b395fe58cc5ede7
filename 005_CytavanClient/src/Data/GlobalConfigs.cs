/*
 * Holds process-wide settings fixed when the class is first used: API and updater endpoints that
 * environment variables can override, per-user folders under the application data directory, and
 * the default culture. Because the fields are read-only, changing an environment variable later
 * has no effect.
 */
using System.Globalization;

namespace Cytavan.Client.Data;

internal static class GlobalConfigs
{
    /// <summary>
    /// An empty CYTAVAN_API_URI still replaces the default, because ?? falls back only when the
    /// variable is unset.
    /// </summary>
    public static readonly string BaseApiUri = Environment.GetEnvironmentVariable("CYTAVAN_API_URI") ?? "https://api.example/";
    public static readonly int MatomoSiteId = 4;
    public static readonly int MatomoHardwareSiteId = 9;
    public static readonly string AutoUpdaterUri = Environment.GetEnvironmentVariable("CYTAVAN_UPDATER_URI") ?? "https://updates.example/auto-updater/appcast.xml";

    /// <summary>
    /// Static initializers run in textual order, so BaseApiUri must stay declared above. Its
    /// trailing slash gives "…/hubs/cytavan/notifications".
    /// </summary>
    public static readonly string NotificationHubUri = $"{BaseApiUri}hubs/cytavan/notifications";

    public static readonly string DataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CYTAVAN", "data");

    public static readonly string WebviewUserDataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CYTAVAN", "WebviewUserData");

    public static readonly string DefaultCultureName = "en";

    /// <summary>
    /// Built from DefaultCultureName, which is declared above so it is already assigned when this
    /// initializer runs.
    /// </summary>
    public static readonly CultureInfo DefaultCulture = new(DefaultCultureName);

    public static readonly string CultureStorageKey = "culture";
}
