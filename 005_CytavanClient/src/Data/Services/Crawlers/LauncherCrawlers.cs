using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Cytavan.Client.Services.Crawlers;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Services.Crawlers;

/// <summary>Epic: one JSON manifest per installed game; the app id is its AppName.</summary>
internal class EpicGamesCrawler : IPlatformCrawler
{
    public async Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Epic", "EpicGamesLauncher", "Data", "Manifests");
        var result = new List<(string, GamePlatforms)>();
        if (!Directory.Exists(folder)) return result;

        foreach (var file in Directory.EnumerateFiles(folder, "*.item"))
        {
            using var json = JsonDocument.Parse(await File.ReadAllTextAsync(file));
            if (json.RootElement.TryGetProperty("AppName", out var appName) && appName.GetString() is { Length: > 0 } id)
                result.Add((id, GamePlatforms.Epic));
        }
        return result;
    }
}

/// <summary>EA/Origin: one .mfst file per installed game, named after its offer id.</summary>
internal class OriginCrawler : IPlatformCrawler
{
    public Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync() => Task.Run(() =>
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Origin", "LocalContent");
        List<(string, GamePlatforms)> result = Directory.Exists(folder)
            ? Directory.EnumerateFiles(folder, "*.mfst", SearchOption.AllDirectories).Select(f => (Path.GetFileNameWithoutExtension(f), GamePlatforms.Origin)).ToList()
            : [];
        return result;
    });
}

/// <summary>Microsoft Store: every installed package has a folder named after its package family.</summary>
internal class MicrosoftStoreCrawler : IPlatformCrawler
{
    public Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync() => Task.Run(() =>
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages");
        List<(string, GamePlatforms)> result = Directory.Exists(folder)
            ? Directory.EnumerateDirectories(folder).Select(d => (Path.GetFileName(d), GamePlatforms.MicrosoftStore)).ToList()
            : [];
        return result;
    });
}

/// <summary>Launchers that list their installed games as sub keys of one registry key (32-bit view).</summary>
internal abstract class RegistryCrawler(string registryPath, GamePlatforms platform) : IPlatformCrawler
{
    public Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync() => Task.Run(() =>
    {
        using var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        using var key = localMachine.OpenSubKey(registryPath);
        List<(string, GamePlatforms)> result = key?.GetSubKeyNames().Select(n => (n, platform)).ToList() ?? [];
        return result;
    });
}

/// <summary>GOG: sub keys are the game ids.</summary>
internal class GogCrawler() : RegistryCrawler("SOFTWARE\\GOG.com\\Games", GamePlatforms.GOG);

/// <summary>Ubisoft Connect: sub keys are the install ids.</summary>
internal class UbisoftCrawler() : RegistryCrawler("SOFTWARE\\Ubisoft\\Launcher\\Installs", GamePlatforms.Uplay);

/// <summary>Amazon Games: each game's uninstall entry names its product id after "-p".</summary>
internal partial class AmazonCrawler : IPlatformCrawler
{
    public Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync() => Task.Run(() =>
    {
        using var uninstall = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
        var result = new List<(string, GamePlatforms)>();
        foreach (var name in uninstall?.GetSubKeyNames().Where(n => n.StartsWith("AmazonGames/")) ?? [])
        {
            using var entry = uninstall!.OpenSubKey(name);
            var match = ProductIdRegex().Match(entry?.GetValue("UninstallString") as string ?? string.Empty);
            if (match.Success) result.Add((match.Groups[1].Value, GamePlatforms.Amazon));
        }
        return result;
    });

    [GeneratedRegex(@"-p\s+(\S+)")]
    private static partial Regex ProductIdRegex();
}
