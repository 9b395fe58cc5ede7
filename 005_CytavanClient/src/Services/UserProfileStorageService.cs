/*
 * Extends the file-backed profile store so that each save also schedules a background cloud sync
 * after a one-second debounce. When the saved settings enable sync, the sync uploads the profile
 * file; otherwise it deletes the remote copy. Loading backfills client-reset and survey fields on
 * profiles that lack them. Downloading overwrites the local file and reloads it. The only shared
 * mutable state is _cts, which _ctsLock guards: each save cancels the previous pending sync, so a
 * burst of saves results in one sync that reads the file as it stands when the delay ends.
 */
using System.Diagnostics.Tracing;
using System.Net;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Statistics;
using System.Text.Json.Nodes;

namespace Cytavan.Client.Services;

public class UserProfileStorageService :
    SimpleStorageService<UserProfile>
{
    private readonly ILogger<UserProfileStorageService> _logger;
    private readonly HttpClient _httpClient;
    private readonly CytavanApiSyncClient _syncClient;

    private CancellationTokenSource? _cts;
    /// <summary>
    /// Makes the cancel-and-replace of _cts atomic when SaveAsync is called concurrently.
    /// </summary>
    private readonly SemaphoreSlim _ctsLock = new(1, 1);
    private static readonly int _delayBeforeCloudSyncMs = 1000;

    public UserProfileStorageService(
        string fileName,
        CytavanClientAuthenticationStateProvider authProvider,
        ILogger<UserProfileStorageService>? logger = null) : base(fileName, logger)
    {
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _syncClient = new CytavanApiSyncClient(GlobalConfigs.BaseApiUri, _httpClient, authProvider);

        // The logger defaults to null, and the null-forgiving operator does not change that, which
        // is why every use below goes through _logger?.
        _logger = logger!;
    }

    public override async Task SaveAsync(UserProfile value)
    {
        // The local write finishes before the sync is scheduled, so the later upload reads the new
        // file contents.
        await base.SaveAsync(value);

        // cloud sync
        await _ctsLock.WaitAsync();
        try
        {
            // Example: saves at 0 s and 0.4 s. The first task wakes at 1.0 s, sees its token
            // cancelled and returns; the second uploads at 1.4 s. Task.Delay is not given the
            // token, so the check after the delay is what stops the stale task.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // This runs fire-and-forget: SaveAsync returns without waiting for the upload, and
            // UploadUserProfileAsync catches and logs its own errors.
            _ = Task.Run(async () =>
            {
                await Task.Delay(_delayBeforeCloudSyncMs);

                if (token.IsCancellationRequested)
                    return;

                // The sync flag is taken from the value passed to this save, not re-read when the
                // delay ends.
                await UploadUserProfileAsync(value.AppSettings.EnableProfileCloudSync, token);
            }, token);
        }
        finally
        {
            _ctsLock.Release();
        }
    }

    public override async Task<UserProfile> LoadAsync(bool includeFiles = true)
    {
        var profile = await base.LoadAsync();
        // A default LastClientResetTime alone is also enough to trigger the backfill, even when
        // the counter is already set.
        if (profile.ClientResetCounter < 1 || profile.LastClientResetTime == default)
        {
            // If the client reset counter is not set or below 1 it means either:
            // 1) The profile is new, so we just set the defaults and save it.
            // 2) Or it's an old profile that didn't have a client reset counter and last client reset time, so we set it to 1.
            profile.ClientResetCounter = 1;
            // A single timestamp is used, so on a new profile LastClientResetTime and
            // FirstClientLogin are equal.
            var utcNow = DateTime.UtcNow;
            profile.LastClientResetTime = utcNow;
            profile.DontShowSurveyOverlay = false;
            profile.LastTimeSurveyOverlayShown = default;
            profile.TimesSurveyOverlayShown = 0;

            if (profile.FirstClientLogin == default)
                profile.FirstClientLogin = utcNow;

            // This calls base.SaveAsync rather than this class's SaveAsync, so backfilling writes
            // the file without scheduling a cloud sync.
            await base.SaveAsync(profile);
        }

        return profile;
    }

    /// <summary>
    /// A null or empty URI does nothing. A 404 is logged as information and any other failure
    /// status as a warning; exceptions are logged and never rethrown, so callers cannot tell
    /// whether the download succeeded.
    /// </summary>
    public async Task DownloadUserProfileAsync(string downloadUri)
    {
        if (string.IsNullOrEmpty(downloadUri))
            return;

        try
        {
            _logger?.LogInformation("Downloading {Type}...", nameof(UserProfile));

            // ResponseHeadersRead lets the body stream straight into the file instead of being
            // buffered in memory first.
            using var response = await _httpClient.GetAsync(downloadUri, HttpCompletionOption.ResponseHeadersRead);
            if (!response.IsSuccessStatusCode)
            {
                if (response.StatusCode is HttpStatusCode.NotFound)
                {
                    _logger?.LogInformation("Downloading {Type} failed because the file doesn't exist.", nameof(UserProfile));
                    return;
                }
                _logger?.LogWarning("Downloading {Type} failed with unexpected status code ({StatusCode}).", nameof(UserProfile), (int)response.StatusCode);
                return;
            }
            // File.Create truncates any existing profile, so the local file is replaced only once
            // a success status has arrived.
            using (var fs = File.Create(_filePath))
            using (var httpStream = await response.Content.ReadAsStreamAsync())
                await httpStream.CopyToAsync(fs);

            _logger?.LogInformation("Done downloading {Type}.", nameof(UserProfile));
            CurrentValue = null; // invalidate the cached file
            // The returned profile is discarded; the call re-reads the new file and applies the
            // reset-field backfill to it.
            await LoadAsync();

            return;
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Failed to download the {Type} file.", nameof(UserProfile));
            return;
        }
    }

    /// <summary>
    /// Sends the raw file bytes as Base64 when sync is enabled; otherwise it asks the API to remove
    /// the stored profile. Cancellation and all other failures end up in the catch and are only
    /// logged.
    /// </summary>
    private async Task UploadUserProfileAsync(bool syncEnabled, CancellationToken cancellationToken)
    {
        try
        {
            if (syncEnabled)
            {
                _logger?.LogInformation("Uploading {Type}...", nameof(UserProfile));

                var bytes = await File.ReadAllBytesAsync(_filePath, cancellationToken);
                var base64 = Convert.ToBase64String(bytes);
                await _syncClient.UploadUserProfileAsync(base64, cancellationToken);

                _logger?.LogInformation("Done uploading {Type}.", nameof(UserProfile));
            }
            else
            {
                _logger?.LogInformation("Sync disabled. Removing {Type}...", nameof(UserProfile));
                await _syncClient.RemoveUserProfileAsync(cancellationToken);
                _logger?.LogInformation("{Type} removed successfully.", nameof(UserProfile));
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to upload or delete the {Type} file.", nameof(UserProfile));
        }
    }
}
