/*
 * Runs background client updates through NetSparkle and tracks each attempt as a small state
 * machine that the UI reads. CheckForUpdates clears any earlier result, moves to Checking and
 * builds a fresh updater. That updater's events then move the state to Downloading, back to Idle,
 * or to ReadyToInstall once the installer file is on disk. A ready update is first shown as an
 * overlay, which MovePromptToDrawer can turn into a drawer prompt. InstallDownloadedUpdateAsync
 * then prepares the app for exit and hands the saved item and path to the updater. Every state or
 * prompt change raises StateChanged, so listeners can re-read the Display and IsInstalling
 * properties.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using Cytavan.Client.Helpers;

namespace Cytavan.Client.Services;

internal sealed class ClientUpdateService
{
    /// <summary>
    /// The stages of one update attempt run in order from Idle through Checking, Downloading and
    /// ReadyToInstall to Installing. A failure, or a check that finds no update, goes back to Idle.
    /// </summary>
    private enum ClientUpdateState
    {
        Idle,
        Checking,
        Downloading,
        ReadyToInstall,
        Installing
    }

    /// <summary>
    /// Sets where a ready update is shown. SetState resets it to Hidden on Idle or Installing and
    /// to Overlay on ReadyToInstall.
    /// </summary>
    private enum ClientUpdatePromptState
    {
        Hidden,
        Overlay,
        Drawer
    }

    private readonly ILogger<ClientUpdateService> _logger;
    private readonly ClientShutdownService _clientShutdownService;
    /// <summary>
    /// Taken only while CheckForUpdates clears the previous download and sets Checking. The event
    /// handlers and SetState write state without it.
    /// </summary>
    private readonly object _syncRoot = new();

    /// <summary>
    /// Replaced on every check. Its event handlers fill the two fields below, and
    /// InstallDownloadedUpdateAsync needs all three to be set.
    /// </summary>
    private SparkleUpdater? _updater;
    private AppCastItem? _downloadedUpdate;
    private string? _downloadedInstallerPath;

    public ClientUpdateService(ILogger<ClientUpdateService> logger, ClientShutdownService clientShutdownService)
    {
        _logger = logger;
        _clientShutdownService = clientShutdownService;
    }

    /// <summary>
    /// Raised after every state or prompt change, on the thread that made the change, which
    /// includes updater event callbacks.
    /// </summary>
    public event EventHandler? StateChanged;

    private ClientUpdateState State { get; set; } = ClientUpdateState.Idle;

    private ClientUpdatePromptState PromptState { get; set; } = ClientUpdatePromptState.Hidden;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the overlay shows for the whole of Installing whatever
    /// the prompt is, or during ReadyToInstall with an Overlay prompt. For example, ReadyToInstall
    /// with Drawer gives false here and true for DisplayDrawerPrompt.
    /// </summary>
    public bool DisplayOverlay => State == ClientUpdateState.Installing ||
                                  State == ClientUpdateState.ReadyToInstall && PromptState == ClientUpdatePromptState.Overlay;

    public bool DisplayDrawerPrompt => State == ClientUpdateState.ReadyToInstall && PromptState == ClientUpdatePromptState.Drawer;

    public bool IsInstalling => State == ClientUpdateState.Installing;

    public void CheckForUpdates()
    {
        // When a file named epicstore exists in the working directory, no check runs and the state
        // does not change.
        if (File.Exists("epicstore"))
        {
            return;
        }

        // A new check never throws away an update that is downloading, ready or installing. Only
        // Idle or Checking go on to the reset below.
        if (State == ClientUpdateState.Downloading ||
            State == ClientUpdateState.ReadyToInstall ||
            State == ClientUpdateState.Installing)
        {
            _logger.LogDebug("Skipping CYTAVAN client update check because an update is already in progress or ready.");

            return;
        }

        // The previous item and path are cleared first, so a later install cannot pick up a stale
        // download.
        lock (_syncRoot)
        {
            _downloadedUpdate = null;
            _downloadedInstallerPath = null;
            State = ClientUpdateState.Checking;
            PromptState = ClientUpdatePromptState.Hidden;
        }

        NotifyStateChanged();

        try
        {
            // The quiet check shows no NetSparkle UI of its own. Its results arrive through the
            // handlers wired in CreateUpdater.
            _updater = CreateUpdater();
            _updater.CheckForUpdatesQuietly();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "{ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, $"client update check"));

            // If the check cannot start, the state returns to Idle so a later call can retry.
            SetState(ClientUpdateState.Idle);
        }
    }

    public async Task<bool> InstallDownloadedUpdateAsync()
    {
        // A second call during an install returns false instead of starting another install.
        if (IsInstalling)
        {
            return false;
        }

        if (_updater is null || _downloadedUpdate is null || string.IsNullOrWhiteSpace(_downloadedInstallerPath))
        {
            _logger.LogWarning("Client update install requested before a downloaded update was ready.");

            return false;
        }

        try
        {
            // Installing is set before shutdown preparation, so the overlay shows and the prompt
            // is hidden while the app winds down.
            SetState(ClientUpdateState.Installing);
            await _clientShutdownService.PrepareForExitAsync();
            // The app itself is closed in Updater_CloseApplication when the updater raises
            // CloseApplication.
            await _updater.InstallUpdate(_downloadedUpdate, _downloadedInstallerPath);

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, $"client update install"));

            // The downloaded item and path are not cleared here. Only the next CheckForUpdates
            // clears them.
            SetState(ClientUpdateState.Idle);

            return false;
        }
    }

    public void MovePromptToDrawer()
    {
        // Only an overlay for a ready update can move to the drawer. Any other combination is
        // ignored.
        if (State != ClientUpdateState.ReadyToInstall || PromptState != ClientUpdatePromptState.Overlay)
        {
            return;
        }

        SetPromptState(ClientUpdatePromptState.Drawer);
    }

    private SparkleUpdater CreateUpdater()
    {
        // No UI factory is set, so prompts come only from this service's Display properties.
        // DownloadNoInstall stops after the download, so installing waits for
        // InstallDownloadedUpdateAsync. The checker runs in strict mode with its public key taken
        // from the named file, and the installer arguments are passed through as written.
        var updater = new SparkleUpdater(
            GlobalConfigs.AutoUpdaterUri,
            new Ed25519Checker(SecurityMode.Strict, null, "NetSparkle_Ed25519.pub"))
        {
            UIFactory = null,
            RelaunchAfterUpdate = true,
            CustomInstallerArguments = "/PLITCHUPDATE /NORESTART /CLOSEAPPLICATIONS /NOCANCEL",
            UserInteractionMode = UserInteractionMode.DownloadNoInstall
        };

        updater.UpdateDetected += Updater_UpdateDetected;
        updater.UpdateCheckFinished += Updater_UpdateCheckFinished;
        updater.DownloadFinished += Updater_DownloadFinished;
        updater.DownloadHadError += Updater_DownloadHadError;
        updater.PreparingToExit += Updater_PreparingToExit;
        updater.CloseApplication += Updater_CloseApplication;

        return updater;
    }

    private void Updater_UpdateDetected(object sender, UpdateDetectedEventArgs e)
    {
        try
        {
            // Uses the full version and falls back to the short version when it is null. The value
            // is used only for logging.
            var newVersion = e.LatestVersion.Version ?? e.LatestVersion.ShortVersion;

            _logger.LogDebug("Found newer CYTAVAN client version {NewVersion}.", newVersion);

            SetState(ClientUpdateState.Downloading);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, $"client update detected"));

            SetState(ClientUpdateState.Idle);
        }
    }

    private void Updater_UpdateCheckFinished(object sender, UpdateStatus status)
    {
        try
        {
            // UpdateAvailable is left alone because UpdateDetected and the download events set the
            // state from here on. Any other status ends the attempt at Idle.
            if (status == UpdateStatus.UpdateAvailable)
            {
                return;
            }

            _logger.LogDebug("No CYTAVAN client update available. Update status: {UpdateStatus}.", status);

            SetState(ClientUpdateState.Idle);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, $"client update check finished"));

            SetState(ClientUpdateState.Idle);
        }
    }

    private void Updater_DownloadFinished(AppCastItem item, string path)
    {
        try
        {
            // Both values are stored before the switch to ReadyToInstall, so the install method
            // finds them as soon as the overlay appears.
            _downloadedUpdate = item;
            _downloadedInstallerPath = path;

            var newVersion = item.Version ?? item.ShortVersion;

            _logger.LogDebug("CYTAVAN client update {NewVersion} downloaded to \"{SetupPath}\".", newVersion, path);

            SetState(ClientUpdateState.ReadyToInstall);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, $"client update download finished"));

            SetState(ClientUpdateState.Idle);
        }
    }

    private void Updater_DownloadHadError(AppCastItem item, string path, Exception exception)
    {
        // Logs only the exception type and message, not the exception object, then ends the
        // attempt at Idle.
        _logger.LogError("Error when downloading CYTAVAN client update.|{Error}: {ErrorMessage}", exception.GetType(),
            exception.Message);

        SetState(ClientUpdateState.Idle);
    }

    private void Updater_PreparingToExit(object? sender, CancelEventArgs e)
    {
        _logger.LogDebug("Preparing to restart CYTAVAN for update installation.");
    }

    private void Updater_CloseApplication()
    {
        _logger.LogDebug("Closing CYTAVAN to unlock files for update installation.");

        // The quit flag is set before Quit, so the app closes without its close prompt and the
        // installer can replace its files.
        MauiProgram.RequestQuitWithoutClosePrompt();
        Application.Current?.Quit();
    }

    private void SetState(ClientUpdateState state)
    {
        State = state;
        // Checking and Downloading keep the current prompt, which CheckForUpdates has already set
        // to Hidden.
        PromptState = state switch
        {
            ClientUpdateState.ReadyToInstall => ClientUpdatePromptState.Overlay,
            ClientUpdateState.Installing => ClientUpdatePromptState.Hidden,
            ClientUpdateState.Idle => ClientUpdatePromptState.Hidden,
            _ => PromptState
        };

        NotifyStateChanged();
    }

    private void SetPromptState(ClientUpdatePromptState state)
    {
        PromptState = state;
        NotifyStateChanged();
    }

    private void NotifyStateChanged()
    {
        StateChanged?.Invoke(this, EventArgs.Empty);
    }
}
