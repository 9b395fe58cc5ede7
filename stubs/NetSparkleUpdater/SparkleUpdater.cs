// Stand-in for NetSparkleUpdater's SparkleUpdater: reads a Sparkle RSS appcast over HTTP, compares versions, downloads
// and Ed25519-verifies the enclosure. Installers are never run here; InstallUpdate only raises the exit events.
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

public class AppCastItem
{
    public string? Version { get; init; }
    public string? ShortVersion { get; init; }
    public string? DownloadLink { get; init; }
    public string? DownloadSignature { get; init; }
}

public class Configuration
{
    public string InstalledVersion { get; init; } = "0.0.0.0";
}

public class SparkleUpdater
{
    private static readonly HttpClient Http = new();
    private static readonly XNamespace Sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";
    private readonly string _appcastUrl;
    private readonly ISignatureVerifier _signatureVerifier;

    public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
    {
        _appcastUrl = appcastUrl;
        _signatureVerifier = signatureVerifier;
        Configuration = new Configuration { InstalledVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0.0.0" };
    }

    /// <summary>
    /// UIFactory, RelaunchAfterUpdate and CustomInstallerArguments are stored but never read in
    /// this stub. NetSparkleUpdater uses them for its windows and for the installer it starts.
    /// </summary>
    public IUIFactory? UIFactory { get; set; }
    public bool RelaunchAfterUpdate { get; set; }
    public string? CustomInstallerArguments { get; set; }
    public UserInteractionMode UserInteractionMode { get; set; }
    public Configuration Configuration { get; }

    public event UpdateDetected? UpdateDetected;
    public event UpdateCheckFinished? UpdateCheckFinished;
    public event DownloadEvent? DownloadFinished;
    public event DownloadErrorEvent? DownloadHadError;
    public event DownloadProgressEvent? DownloadMadeProgress;
    public event CancelEventHandler? PreparingToExit;
    public event CloseApplication? CloseApplication;

    /// <summary>Checks without UI; results come through the events. A found update is then downloaded.</summary>
    public async Task CheckForUpdatesQuietly()
    {
        // This check returns nothing, so callers learn the outcome only through the events.
        // NetSparkleUpdater's CheckForUpdatesQuietly returns an UpdateInfo.
        AppCastItem? latest = null;
        UpdateStatus status;
        try
        {
            var installed = Version.Parse(Configuration.InstalledVersion);
            latest = ParseAppCast(await Http.GetStringAsync(_appcastUrl))
                .Where(i => Version.TryParse(i.Version, out var v) && v > installed)
                .OrderByDescending(i => Version.Parse(i.Version!)).FirstOrDefault();
            status = latest is null ? UpdateStatus.UpdateNotAvailable : UpdateStatus.UpdateAvailable;
        }
        catch (Exception)
        {
            status = UpdateStatus.CouldNotDetermine;
        }
        if (latest is not null)
        {
            UpdateDetected?.Invoke(this, new UpdateDetectedEventArgs { LatestVersion = latest });
        }
        UpdateCheckFinished?.Invoke(this, status);
        if (latest is not null)
        {
            await DownloadAsync(latest);
        }
    }

    /// <summary>Raises PreparingToExit then CloseApplication for a file whose signature verifies; runs no installer.</summary>
    public Task InstallUpdate(AppCastItem item, string installPath)
    {
        if (!_signatureVerifier.VerifySignatureOfFile(item.DownloadSignature, installPath))
        {
            throw new InvalidDataException($"The signature of \"{installPath}\" could not be verified.");
        }
        var args = new CancelEventArgs();
        PreparingToExit?.Invoke(this, args);
        if (!args.Cancel)
        {
            CloseApplication?.Invoke();
        }
        return Task.CompletedTask;
    }

    private static List<AppCastItem> ParseAppCast(string xml) =>
        XDocument.Parse(xml).Descendants("item").Select(item =>
        {
            var enclosure = item.Element("enclosure");
            return new AppCastItem
            {
                Version = (string?)enclosure?.Attribute(Sparkle + "version") ?? (string?)item.Element(Sparkle + "version"),
                ShortVersion = (string?)enclosure?.Attribute(Sparkle + "shortVersionString"),
                DownloadLink = (string?)enclosure?.Attribute("url"),
                DownloadSignature = (string?)enclosure?.Attribute(Sparkle + "signature")
            };
        }).ToList();

    private async Task DownloadAsync(AppCastItem item)
    {
        var path = "";
        try
        {
            var uri = new Uri(new Uri(_appcastUrl), item.DownloadLink);
            path = Path.Combine(Path.GetTempPath(), Path.GetFileName(uri.LocalPath) is { Length: > 0 } n ? n : "update.bin");
            using (var response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var total = response.Content.Headers.ContentLength ?? 0;
                await using var source = await response.Content.ReadAsStreamAsync();
                await using var target = File.Create(path);
                var buffer = new byte[81920];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read));
                    received += read;
                    DownloadMadeProgress?.Invoke(this, item, new ItemDownloadProgressEventArgs(total > 0 ? (int)(received * 100 / total) : 0, received));
                }
            }
            if (!_signatureVerifier.VerifySignatureOfFile(item.DownloadSignature, path))
            {
                File.Delete(path);
                throw new InvalidDataException($"The signature of the update {item.Version} could not be verified.");
            }
        }
        catch (Exception e)
        {
            DownloadHadError?.Invoke(item, path, e);
            return;
        }
        DownloadFinished?.Invoke(item, path);
        if (UserInteractionMode == UserInteractionMode.DownloadAndInstall)
        {
            await InstallUpdate(item, path);
        }
    }
}
