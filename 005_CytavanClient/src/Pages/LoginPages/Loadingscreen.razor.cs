/*
 * Runs the app's start-up sequence on the root route under the login layout. It probes the API,
 * loads the local database, registers a hardware profile if none is stored, and starts a quiet
 * update check. It then picks a UI culture, waits for the update check to settle, and sends the
 * user to the return URL, home or login. The update-check path and the login path meet at a single
 * TaskCompletionSource. The updater's event handlers complete it, or it is completed directly when
 * no updater runs. Download progress events rewrite the loading message, which `StateHasChanged`
 * re-renders.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Blazored.LocalStorage;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Hardware;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Cytavan.Client.Pages.LoginPages;
/// <summary>
/// description:
/// This class handles the loading of the app, including
/// checking for updates and determining if a user
/// is authenticated.
/// </summary>
[Layout(typeof(Client.Shared.LoginLayout))]
[Route("/")]
public partial class Loadingscreen : IDisposable
{
    /// <summary>
    /// Gate awaited before any navigation. It is completed when the updater can't be created, is
    /// null or throws on the check, when the check finishes without an available update, or when
    /// the download fails. When an update is available and downloads, no handler here completes it,
    /// so navigation stays blocked while the updater prepares to exit and close the app.
    /// </summary>
    private readonly TaskCompletionSource _autoUpdateSignal = new();
    /// <summary>
    /// Minimum time between two progress messages; events arriving sooner are dropped by
    /// `Updater_DownloadMadeProgress`.
    /// </summary>
    private readonly TimeSpan _updateProgessInterval = TimeSpan.FromMilliseconds(500);

    [Inject] private NavigationManager _navManager { get; init; } = null!;
    [Inject] private IServiceProvider _serviceProvider { get; init; } = null!;
    [Inject] private ILocalStorageService _localStorage { get; init; } = null!;
    [Inject] private ILogger<Loadingscreen> _logger { get; init; } = null!;
    [Inject] private CytavanApiStatusClient _apiStatusClient { get; init; } = null!;
    [Inject] private HardwareInfoService _hardwareInfoService { get; set; } = null!;
    [Inject] private Microsoft.JSInterop.IJSRuntime _jsRuntime { get; init; } = null!;

    /// <summary>
    /// Resolved from the service provider during initialization, not injected. It is set in the
    /// probe-failure branch or after the local database step, and the updater handlers read it
    /// afterwards.
    /// </summary>
    private Microsoft.Extensions.Localization.IStringLocalizer _localizer = null!;

    /// <summary>
    /// Resolved from the service provider after the API probe succeeds, so none of these is set
    /// when the connection overlay is shown.
    /// </summary>
    private Services.UserProfileStorageService _userProfileStorageService = null!;
    private Services.SyncDataService _dataService = null!;
    private Data.CytavanApiHardwareClient _apiHardwareClient = null!;

    /// <summary>
    /// Filled from the `ReturnUrl` query string; used only when the user is already authenticated,
    /// with "/home" as the fallback.
    /// </summary>
    [Parameter, SupplyParameterFromQuery]
    public string? ReturnUrl { get; set; }

    [CascadingParameter]
    public Task<AuthenticationState>? AuthenticationStateTask { get; set; }

    /// <summary>
    /// Null until the first progress event; it then holds the time of the last shown progress
    /// message and marks the start of the next speed interval.
    /// </summary>
    private DateTime? _lastProgressUpdateTime = null;
    /// <summary>
    /// Byte count at the last shown progress message; subtracted from the next count to get bytes
    /// per interval.
    /// </summary>
    private long _lastBytesTransferred = 0;

    private Cytavan.FrontendComponents.Components.CytavanOverlay _connectionOverlay = null!;

    /// <summary>
    /// Text bound by the markup; the update handlers overwrite it with localized restart or
    /// progress text.
    /// </summary>
    private string _loadingMessage = Data.Constants.TextConstants.ClientLoadingText;

    /// <summary>
    /// These four default to constants and are replaced by localized strings only in the
    /// probe-failure branch, when the header resource exists.
    /// </summary>
    private string _clientConnectionOverlayHeader = Data.Constants.TextConstants.ClientConnectionOverlayHeader;
    private string _clientConnectionOverlayText = Data.Constants.TextConstants.ClientConnectionOverlayText;
    private string _generalCloseBtnTxt = Data.Constants.TextConstants.GeneralCloseBtnTxt;
    private string _retryButtonText = Data.Constants.TextConstants.RetryButtonText;

    public void Dispose()
    {
        // Removes every messenger registration made for this instance, including the closing
        // handler added in `OnInitializedAsync`.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        GC.SuppressFinalize(this);
    }

    protected override async Task OnInitializedAsync()
    {
        // Run the initialization logic asynchronously
        await base.OnInitializedAsync();

        // Any `ClosingRequestedMessage` sent while this page is registered quits the application;
        // the registration lives until `Dispose`.
        WeakReferenceMessenger.Default.Register<ClosingRequestedMessage>(this, async (r, m) =>
            {
                // Request the application to close
                Application.Current?.Quit();
            }
        );

        // -5) determine is api reachable
        try
        {
            // Probe of the API. A non-200 status is turned into an exception so that it takes the
            // same path as a network failure.
            var response = await _apiStatusClient
                .ProbeHEADAsync(true);
            // Check if the response is successful
            if (response.StatusCode != 200)
            {
                throw new Exception($"Response code was not expected: {response.StatusCode}.");
            }
            // The probe's response headers carry ids for analytics and the client; only the first
            // value of each header is used, and a missing header is skipped.
            if (response.Headers.TryGetValue("x-vid", out var visitorId))
            {
                MatomoProviderJs.SetVisitorId(visitorId.First());
            }
            if (response.Headers.TryGetValue("x-aid", out var applicationId))
            {
                ClientHelpers.SetAid(applicationId.First());
            }
        }
        catch (Exception e)
        {
            _logger?.LogError("{ErrorMessage}", e.GetExceptionMessage("loadingscreen Probe"));
            // The localizer is fetched here because the overlay needs its text before the later
            // resolution point is reached. If "client_connection_overlay_header" is not found, all
            // four overlay strings keep their constant defaults.
            _localizer = _serviceProvider.GetRequiredService<Microsoft.Extensions.Localization.IStringLocalizer>();
            
            var clientConnectionOverlayHeader = _localizer["client_connection_overlay_header"];
            if (!clientConnectionOverlayHeader.ResourceNotFound)
            {
                _clientConnectionOverlayHeader = clientConnectionOverlayHeader;
                _clientConnectionOverlayText = _localizer["client_connection_overlay_text"];
                _generalCloseBtnTxt = _localizer["general_close_btn_txt"];
                _retryButtonText = _localizer["retry_button_text"];
            }
            
            // Initialization stops here with no navigation; the overlay's retry button forces a
            // full page reload, which reruns this method from the start.
            await _connectionOverlay.OpenAsync();
            return;
        }
        
        _userProfileStorageService = _serviceProvider.GetRequiredService<Services.UserProfileStorageService>();

        // 0) finally read local db
        LocalDb localDb = null;
        // Failures anywhere in this block leave `localDb` null, which later skips culture setup,
        // login and navigation.
        try
        {
            _dataService = _serviceProvider.GetRequiredService<Services.SyncDataService>();
            localDb = await _dataService.LoadAsync(includeFiles: true);
            // A hardware profile is uploaded only while no id is stored. The id is saved only
            // after a 200 response, so a failed or rejected upload is simply tried again on the
            // next start.
            if (string.IsNullOrEmpty(localDb.HardwareProfileId)) // if user doesnt have a id for its hardware, generate one
            {
                var hardwareProfile = _hardwareInfoService.GetHardwareInfo();
                
                // Errors from the upload are swallowed so that they don't skip the culture and
                // login steps that depend on `localDb`.
                try // make sure not to break everything
                {
                    var httpClient = ClientHelpers.GetPooledHttpClient();
                    // Built with a pooled HttpClient against the base API URI; this client is used
                    // only for the profile upload.
                    _apiHardwareClient = new Data.CytavanApiHardwareClient(GlobalConfigs.BaseApiUri, httpClient);
                    var response = await _apiHardwareClient.UploadHardwareProfileAsync(hardwareProfile);

                    if (response != null && response.StatusCode == 200)
                    {
                        // The locally generated profile id is stored, not a value from the
                        // response.
                        localDb.HardwareProfileId = hardwareProfile.Id;
                        MatomoProviderJs.SetUserId(localDb.HardwareProfileId);
                        var dataService = _serviceProvider.GetRequiredService<Services.SyncDataService>();
                        await dataService.SaveAsync(localDb);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            else
            {
                MatomoProviderJs.SetUserId(localDb.HardwareProfileId);
            }
        }
        catch (Exception e)
        {
            // The load failure is only logged; `localDb` then stays null, or keeps the loaded
            // value if a later line in the block threw.
            _logger?.LogWarning("{ErrorMessage}", e.GetExceptionMessage("loadingscreen load local DB"));
        }

        _localizer = _serviceProvider.GetRequiredService<Microsoft.Extensions.Localization.IStringLocalizer>();
        _logger?.LogDebug("Checking for update...");

        // 1) AutoUpdater setup
        SparkleUpdater? updater = null!;
        try
        {
            // No updater is created while a file named "epicstore" exists at this relative path;
            // `updater` then stays null and step 2 completes the gate.
            if (!File.Exists("epicstore"))
            {
                updater = CreateUpdater();
            }
        }
        catch (Exception e)
        {
            _logger?.LogWarning("{ErrorMessage}", e.GetExceptionMessage("loadingscreen create updater"));
            // Completes the gate so that the later await doesn't hang when the updater can't be
            // built.
            _autoUpdateSignal.TrySetResult();
        }

        // 2) kick off the check (may call Updater_UpdateDetected)
        try
        {
            if (updater != null)
            {
                // Returns without waiting for the check; the result arrives through
                // `Updater_UpdateCheckFinished` and, when an update is found,
                // `Updater_UpdateDetected`.
                updater.CheckForUpdatesQuietly();
            }
            else
            {
                _logger?.LogDebug("updater null");
                _autoUpdateSignal.TrySetResult();
            }
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e.GetExceptionMessage("loadingscreen CheckForUpdatesQuietly"));
            _autoUpdateSignal.TrySetResult();
        }

        // 3.1) read authentication state
        try
        {
            if (localDb != null)
            {
                // set culture info
                var supportedCultures = localDb.Data.Languages.Select(l => l.LanguageCode.ToLower()).ToList();
                var cultureString =
                    await _localStorage.GetItemAsStringAsync(GlobalConfigs.CultureStorageKey);
                // The stored culture is kept when its trimmed, lowercased form is supported.
                // Otherwise the OS UI language is tried, and then the default. For example, with
                // nothing stored and an OS culture of fr-FR, "fr" is used if the list contains it;
                // the chosen value is saved for later starts.
                if (string.IsNullOrWhiteSpace(cultureString) || !supportedCultures.Any(
                        c => c == cultureString.ToLower().Trim()))
                {
                    // try to get value by one
                    var windowsCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                    if (supportedCultures.Any(c => c == windowsCulture))
                    {
                        cultureString = windowsCulture;
                    }
                    else
                    {
                        cultureString = GlobalConfigs.DefaultCultureName;
                    }

                    await _localStorage.SetItemAsStringAsync(GlobalConfigs.CultureStorageKey, cultureString);
                }

                // Applies to the current thread and, through the Default properties, to threads
                // created later.
                var culture = new CultureInfo(cultureString);
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;

                // 3.2) wait until update‐check is complete (or failed)
                await _autoUpdateSignal.Task;

                if (AuthenticationStateTask != null)
                {
                    // A session that is already authenticated skips auto-login; analytics
                    // dimensions are set and navigation uses the return URL or "/home".
                    var authstate = await AuthenticationStateTask;
                    if (authstate.User.Identity != null && authstate.User.Identity.IsAuthenticated)
                    {
                        var userProfile = await _userProfileStorageService.LoadAsync(includeFiles: true);
                        var localAppSettings = await _serviceProvider.GetRequiredService<SimpleStorageService<LocalAppSettings>>().LoadAsync(includeFiles: true);
                        await MatomoCustomizationDimensions.SetAsync(_jsRuntime, userProfile, localAppSettings, CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType);
                        // already logged in
                        if (string.IsNullOrEmpty(ReturnUrl))
                        {
                            ReturnUrl = "/home";
                        }

                        // Forces a full reload and replaces the history entry, so the loading
                        // screen is not reachable with Back.
                        _navManager.NavigateTo(ReturnUrl, true, true);
                        return;
                    }
                }

                var stateProvider = _serviceProvider.GetRequiredService<CytavanClientAuthenticationStateProvider>();
                // App tells provider to validate & load user
                var loginResult = await stateProvider.TryAutoLoginAsync(localDb.HardwareProfileId); // this causes auth state change if logged in
                if (loginResult == Data.Enums.LoginResults.Success)
                {
                    // The user's profile is downloaded before it is loaded, so the `AutoSync` flag
                    // below comes from the fresh copy.
                    await _userProfileStorageService.DownloadUserProfileAsync(CytavanClientAuthenticationStateProvider.CurrentUser?.UserProfileDownloadLink);
                    // __________________________________________________________________________
                    // we have a logged-in account, so let's try to sync (if enabled)
                    var userProfile = await _userProfileStorageService.LoadAsync(includeFiles: true);
                    if (userProfile.AppSettings.AutoSync)
                    {
                        var gameCrawler = _serviceProvider.GetRequiredService<GameCrawler>();
                        // The crawler runs and finishes before the game list is built, so the
                        // lists below reflect the sync.
                        await gameCrawler.ExecuteAsync();
                    }
                    // __________________________________________________________________________
                    // we can get all games now
                    var gameClientService = _serviceProvider.GetRequiredService<IGameClientService>();
                    var _gameRequestClientService = _serviceProvider.GetRequiredService<IGameRequestClientService>();
                    var games = await gameClientService.GetGamesForSearchAsync(_localizer);
                    // Game requests are appended to the game list, and the combined list is
                    // broadcast once to any recipients of `GamesLoadedMessage`.
                    games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));
                    WeakReferenceMessenger.Default.Send(new GamesLoadedMessage { GameList = games });
                    
                    var localAppSettings = await _serviceProvider.GetRequiredService<SimpleStorageService<LocalAppSettings>>().LoadAsync(includeFiles: true);
                    await MatomoCustomizationDimensions.SetAsync(_jsRuntime, userProfile, localAppSettings, CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType);
                    _navManager.NavigateTo("/home", true, true);
                    return;
                }

                // Reached when the session was not authenticated and auto-login did not return
                // Success.
                _navManager.NavigateTo("/login", true, true);
            }
            else
            {
                _logger?.LogWarning("loadingscreen Db is null");
            }
        }
        catch (Exception e)
        {
            _logger?.LogWarning("{ErrorMessage}", e.GetExceptionMessage("loadingscreen OnInitializedAsync"));
        }
    }

    private SparkleUpdater CreateUpdater()
    {
        // Strict mode on the Ed25519 checker; the updater is given no UI factory and set to
        // download and install, then relaunch the app.
        var signatureVerifier = new Ed25519Checker(SecurityMode.Strict);
        var updater = new SparkleUpdater(GlobalConfigs.AutoUpdaterUri, signatureVerifier)
        {
            UIFactory = null,
            RelaunchAfterUpdate = true,
            CustomInstallerArguments = "/PLITCHUPDATE /NORESTART /CLOSEAPPLICATIONS /NOCANCEL",
            UserInteractionMode = UserInteractionMode.DownloadAndInstall
        };
        // Download events are not subscribed here; `Updater_UpdateDetected` adds them only once an
        // update is found.
        updater.UpdateDetected += Updater_UpdateDetected;
        updater.UpdateCheckFinished += Updater_UpdateCheckFinished;
        updater.PreparingToExit += Updater_PreparingToExit;
        updater.CloseApplication += Updater_CloseApplication;

        return updater;
    }

    private static void CloseClick()
    {
        // Request the application to close
        Application.Current?.Quit();
    }

    private void RetryClick()
    {
        // Retries the component initialization process by forcing a page reload.
        _navManager.Refresh(forceReload: true);
    }

    private void Updater_CloseApplication()
    {
        _logger?.LogDebug("Closing application to unlock files.");
        // The quit request is flagged first so that the quit below doesn't go through the usual
        // close prompt while the updater needs the files unlocked.
        MauiProgram.RequestQuitWithoutClosePrompt();
        Application.Current.Quit();
    }

    private void Updater_PreparingToExit(object sender, CancelEventArgs e)
    {
        // SparkleUpdater wants to wait for the app to exit before installing the update
        _logger?.LogDebug("Notifying user about restart.");
        // Shows the restart notice and blocks the calling thread for one second before the updater
        // goes on exiting.
        _loadingMessage = _localizer["loading_update_restarting"];
        StateHasChanged();
        Thread.Sleep(1_000);
    }

    private void Updater_UpdateDetected(object sender, UpdateDetectedEventArgs e)
    {
        var updater = (SparkleUpdater)sender;
        _logger?.LogDebug("Found newer version {NewVersion}. Current version is {InstalledVersion}.", e.LatestVersion.Version, updater.Configuration.InstalledVersion);

        // Subscribed per detected update on the updater that raised the event.
        updater.DownloadFinished += Updater_DownloadFinished;
        updater.DownloadHadError += Updater_DownloadHadError;
        updater.DownloadMadeProgress += Updater_DownloadMadeProgress;
    }

    private void Updater_UpdateCheckFinished(object sender, UpdateStatus status)
    {
        _logger?.LogDebug("Updater_UpdateCheckFinished.");
        // Any status other than UpdateAvailable releases the gate; with an update available the
        // gate stays pending while the download runs.
        if (status != UpdateStatus.UpdateAvailable)
        {
            var updater = (SparkleUpdater)sender;
            _logger?.LogDebug("No update available. Version {InstalledVersion} is already the latest.", updater.Configuration.InstalledVersion);
            _autoUpdateSignal.SetResult();
        }
    }

    private void Updater_DownloadFinished(AppCastItem item, string path)
    {
        _logger?.LogDebug("Update downloaded to \"{SetupPath}\".", path);
    }

    private void Updater_DownloadHadError(AppCastItem item, string path, Exception exception)
    {
        _logger?.LogError("Error when downloading update.|{Error}: {ErrorMessage}", exception.GetType(), exception.Message);
        // Signal that auto-update failed, so initialization can continue
        _autoUpdateSignal.SetResult();
    }

    private void Updater_DownloadMadeProgress(object sender, AppCastItem item, ItemDownloadProgressEventArgs args)
    {
        // The first event only records a baseline and shows a message without speed; later events
        // compute speed over at most one event every 500 ms.
        if (_lastProgressUpdateTime is not null)
        {
            var now = DateTime.Now;
            var difference = now - _lastProgressUpdateTime.Value;

            if (difference < _updateProgessInterval)
            {
                return;
            }

            var bytesReceived = args.BytesReceived - _lastBytesTransferred;
            // Converts the interval into a per-second factor. For example, a 500 ms interval
            // (5,000,000 ticks) gives 10,000,000 / 5,000,000 = 2.0, so 3,000,000 new bytes become
            // a speed of 6,000,000 B/s.
            var bytesPerSecond = (double)TimeSpan.FromSeconds(1).Ticks / difference.Ticks;
            var speed = (long)Math.Round(bytesReceived * bytesPerSecond);

            _lastProgressUpdateTime = now;
            _lastBytesTransferred = args.BytesReceived;

            string speedString;
            // The thresholds are strict and the division is integer. 6,000,000 B/s shows as
            // "5MB/s", and exactly 1,048,576 B/s shows as "1,024KB/s"; "N0" uses the current
            // culture's group separator.
            if (speed > 1_048_576 /* MB */)
            {
                speedString = (speed / 1_048_576).ToString("N0") + "MB/s";
            }
            else if (speed > 1_024 /* KB */)
            {
                speedString = (speed / 1_024).ToString("N0") + "KB/s";
            }
            else
            {
                speedString = (speed).ToString("N0") + "B/s";
            }

            _logger?.LogDebug("Downloading update: {Percentage}% ({Speed})...", args.ProgressPercentage, speedString);
            // Percentage and speed string are format arguments to the localized
            // "loading_update_progress" text.
            _loadingMessage = _localizer["loading_update_progress", args.ProgressPercentage, speedString];
            StateHasChanged();
        }
        else
        {
            var now = DateTime.Now;
            _lastProgressUpdateTime = now;
            _lastBytesTransferred = args.BytesReceived;
            _logger?.LogDebug("Downloading update: {Percentage}%...", args.ProgressPercentage);
            _loadingMessage = _localizer["loading_update_progress_initial", args.ProgressPercentage];
            StateHasChanged();
        }
    }
}
