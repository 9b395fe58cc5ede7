/*
 * Finds installed Steam games in four steps: it finds the Steam install folder in the Windows
 * registry, reads libraryfolders.vdf for more library paths, then scans each library's files for
 * app manifest names. ExecuteAsync returns each app id found, tagged as Steam. A missing install
 * path or manifest file ends the scan early with an empty list.
 */
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Cytavan.Client.Services.Crawlers;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Services.Crawlers;

internal partial class SteamCrawler : IPlatformCrawler
{
    private readonly string RegistryPath = "SOFTWARE\\Valve\\Steam";
    private readonly string RegistryKeyName = "InstallPath";

    public async Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync()
    {
        string? steamPath = null;

        // The 32-bit registry view is tried first, and the 64-bit view is read only when that
        // gives no path, so either layout is found.
        using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        using (var key = localMachine.OpenSubKey(RegistryPath))
        {
            if (key != null)
            {
                steamPath = key.GetValue(RegistryKeyName) as string;
            }
        }

        if (string.IsNullOrEmpty(steamPath))
        {
            using var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var key = localMachine.OpenSubKey(RegistryPath);
            if (key != null)
            {
                steamPath = key.GetValue(RegistryKeyName) as string;
            }
        }

        if (string.IsNullOrEmpty(steamPath))
        {
            return [];
        }

        var libraryFolders = new List<string>();

        // For the main install, only its steamapps folder is scanned, never its root.
        var libraryPath = Path.Combine(steamPath, "steamapps");
        libraryFolders.Add(libraryPath);
        var vdfManifestPath = Path.Combine(libraryPath, "libraryfolders.vdf");
        if (!File.Exists(vdfManifestPath))
        {
            return [];
        }

        var libraryManifestFileContent = await File.ReadAllTextAsync(vdfManifestPath);

        // Each match captures the quoted value after a path key; for example, "path" followed by
        // tabs and "D:\\Lib" captures D:\\Lib, which the replace below turns into D:\Lib.
        var m = SteamPathRegex().Match(libraryManifestFileContent);
        for (; m.Success; m = m.NextMatch())
        {
            var capturedValue = m.Groups[1].Value.Replace(@"\\", @"\");
            // The main install is skipped because its steamapps folder is already listed; every
            // other library adds both its root and its steamapps folder.
            if (capturedValue != steamPath)
            {
                libraryFolders.Add(capturedValue);
                libraryFolders.Add(Path.Combine(capturedValue, "steamapps"));
            }
        }

        var installedApplicationIds = new List<(string Name, GamePlatforms Platform)>();
        var appIdRegex = SteamAppIdRegex();
        foreach (var libraryFolder in libraryFolders)
        {
            if (Directory.Exists(libraryFolder))
            {
                var folderArguments = File.GetAttributes(libraryFolder);
                if (folderArguments.HasFlag(FileAttributes.Directory))
                {
                    var files = Directory.EnumerateFiles(libraryFolder);

                    foreach (var filePath in files)
                    {
                        // The regex runs on the full file path, so appmanifest_440.acf yields app
                        // id 440; files without that pattern are ignored, and repeated ids are not
                        // removed.
                        m = appIdRegex.Match(filePath);
                        if (m.Success)
                        {
                            installedApplicationIds.Add((m.Groups[1].Value, GamePlatforms.Steam));
                        }
                    }
                }
            }
        }

        return installedApplicationIds;
    }

#pragma warning disable RCS1118
    [GeneratedRegex("path\"[ \\t]+\"([^\"\\n\\r]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript, "en-DE")]
    private static partial Regex SteamPathRegex();

    [GeneratedRegex("appmanifest_(\\d+)\\..+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript, "en-DE")]
    private static partial Regex SteamAppIdRegex();
#pragma warning restore RCS1118
}
