/*
 * Collects per-game statistics (starts, playtime, cheat activations and attempted activations) and
 * uploads them to the statistics API in aggregated form. Cheat events go into an in-memory bag
 * with a count of one each. RecordGameStarted launches a background loop that, at each tracking
 * interval, adds a playtime entry, drains the bag into the stored UserStatistics and, once the
 * upload interval has passed, calls UploadStats. RecordGameStopped only cancels that loop's token;
 * the loop notices on its next wake-up, flushes and uploads one last time. _playtimeUpdateTaskLock
 * serialises the swap of the loop's task and token.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Statistics;


namespace Cytavan.Client.Services;

internal class UserStatisticsService : IUserStatisticsService
{
    private readonly SimpleStorageService<UserStatistics> _userStatService;
    private readonly ILogger<UserStatisticsService> _logger;
    private readonly HttpClient _httpClient;
    private readonly CytavanApiStatisticsClient _cytavanApiStatsClient;
    /// <summary>
    /// Entries are unordered and may repeat the same game and cheat; merging happens only in
    /// UploadStats.
    /// </summary>
    private readonly ConcurrentBag<GameStatUploadDto> _currentUserStats;
    private readonly SemaphoreSlim _playtimeUpdateTaskLock;
    private CancellationTokenSource? _playtimeUpdateTaskCts;
    /// <summary>
    /// Used only as a running/not-running marker; the task is never awaited.
    /// </summary>
    private Task? _playtimeUpdateTask;

    public UserStatisticsService(
        SimpleStorageService<UserStatistics> userStats,
        CytavanClientAuthenticationStateProvider authProvider,
        ILogger<UserStatisticsService>? logger = null)
    {
        _userStatService = userStats;
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _cytavanApiStatsClient = new CytavanApiStatisticsClient(GlobalConfigs.BaseApiUri, _httpClient, authProvider);
        _logger = logger!;
        _currentUserStats = new();
        _playtimeUpdateTaskLock = new SemaphoreSlim(1, 1);
        _playtimeUpdateTaskCts = null;
        _playtimeUpdateTask = null;
    }

    public async Task RecordGameStarted(long gameId, string platformName)
    {
        await _playtimeUpdateTaskLock.WaitAsync();
        try
        {
            // The previous loop is cancelled but not awaited, so it can still be running its final
            // flush while the new loop starts.
            if (_playtimeUpdateTask is not null)
            {
                if (_playtimeUpdateTaskCts is not null && !_playtimeUpdateTaskCts.IsCancellationRequested)
                    _playtimeUpdateTaskCts.Cancel();

                _playtimeUpdateTask = null;
            }

            _playtimeUpdateTaskCts = new();
            _playtimeUpdateTask = Task.Run(async () =>
            {
                await UpdatePlayTimeLoop(gameId, platformName, _playtimeUpdateTaskCts.Token);
            });
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when starting game. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(RecordGameStarted)));
        }
        finally
        {
            _playtimeUpdateTaskLock.Release();
        }
    }

    public async Task RecordGameStopped()
    {
        await _playtimeUpdateTaskLock.WaitAsync();
        try
        {
            if (_playtimeUpdateTask is not null)
            {
                if (_playtimeUpdateTaskCts is not null && !_playtimeUpdateTaskCts.IsCancellationRequested)
                    _playtimeUpdateTaskCts.Cancel();

                _playtimeUpdateTask = null;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when stopping game. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(RecordGameStopped)));
        }
        finally
        {
            _playtimeUpdateTaskLock.Release();
        }
    }

    /// <summary>
    /// Adds one entry per activation and returns an already-completed task; it does not take the
    /// lock or touch storage.
    /// </summary>
    public Task RecordCheatActivated(long gameId, long cheatId, string platformName)
    {
        try
        {
            _currentUserStats.Add(new GameStatUploadDto
            {
                GameId = gameId,
                PlatformName = platformName,
                CheatStats =
                [
                    new CheatStatUploadDto { CheatId = cheatId, ActivationCount = 1 }
                ]
            });

            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when updating activations. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(RecordCheatActivated)));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Same as RecordCheatActivated, but the count goes to AttemptedCheatStats.
    /// </summary>
    public Task RecordCheatActivationStarted(long gameId, long cheatId, string platformName)
    {
        try
        {
            _currentUserStats.Add(new GameStatUploadDto
            {
                GameId = gameId,
                PlatformName = platformName,
                AttemptedCheatStats =
                [
                    new CheatStatUploadDto { CheatId = cheatId, ActivationCount = 1 }
                ]
            });

            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when updating attempted activations. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(RecordCheatActivationStarted)));
            return Task.CompletedTask;
        }
    }

    private async Task UpdatePlayTimeLoop(long gameId, string platformName, CancellationToken cancellationToken)
    {
        try
        {
            // A start discards any queued events and any stored stats not yet uploaded, then
            // records a single StartCount entry.
            _currentUserStats.Clear();
            var userStats = await _userStatService.LoadAsync();
            if (userStats.GameStats.Count > 0)
                userStats.GameStats.Clear();

            userStats.GameStats.Add(new GameStatUploadDto
            {
                GameId = gameId,
                PlatformName = platformName,
                StartCount = 1,
            });
            await _userStatService.SaveAsync(userStats);
            // Uploading right away means the start is sent without waiting for the first upload
            // interval.
            await UploadStats();

            long startTicks = Stopwatch.GetTimestamp();
            long lastUpdateTicks = startTicks;
            long lastUploadTicks = startTicks;

            while (true)
            {
                // The delay ignores the token, so a stop is only noticed after up to one
                // GameStatsLoopDelay.
                await Task.Delay(StatisticsConstants.GameStatsLoopDelay, CancellationToken.None);

                long nowTicks = Stopwatch.GetTimestamp();
                TimeSpan playtimeSinceLastUpdate = Stopwatch.GetElapsedTime(lastUpdateTicks, nowTicks);
                // Between tracking intervals nothing is recorded, unless the loop has been
                // stopped, in which case the partial interval is flushed at once.
                if (playtimeSinceLastUpdate < StatisticsConstants.GameStatsTrackingInterval && !cancellationToken.IsCancellationRequested)
                    continue;

                // A session stopped before its first tracking interval ends without recording
                // playtime or uploading; its queued cheat events stay in the bag until the next
                // start clears them.
                if (lastUpdateTicks == startTicks && cancellationToken.IsCancellationRequested)
                    break;

                lastUpdateTicks = nowTicks;
                // Seconds are truncated, so 59.9 s is recorded as 59, and since lastUpdateTicks
                // moves to now, that fraction is never counted.
                _currentUserStats.Add(new GameStatUploadDto
                {
                    GameId = gameId,
                    PlatformName = platformName,
                    PlaytimeSeconds = (long)playtimeSinceLastUpdate.TotalSeconds
                });

                List<GameStatUploadDto> gameStatUploadDtos = [];
                // TryTake empties the bag, so each event is written to storage once.
                while (_currentUserStats.TryTake(out var item))
                    gameStatUploadDtos.Add(item);

                // Storage is reloaded on every pass because UploadStats may have cleared the
                // stored list since the last save.
                userStats = await _userStatService.LoadAsync();
                userStats.GameStats.AddRange(gameStatUploadDtos);
                await _userStatService.SaveAsync(userStats);

                // Uploads once the upload interval has passed, and always on the pass that follows
                // a stop, which makes it the final flush.
                if (Stopwatch.GetElapsedTime(lastUploadTicks, nowTicks) > StatisticsConstants.GameStatsUploadInterval
                    || cancellationToken.IsCancellationRequested)
                {
                    await UploadStats();
                    lastUploadTicks = nowTicks;
                }

                if (cancellationToken.IsCancellationRequested)
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when updating time. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(UpdatePlayTimeLoop)));
        }
    }

    /// <summary>
    /// Merges stored entries by (GameId, PlatformName), summing starts and playtime, and merges
    /// cheat lists by CheatId. Example: two entries for game 5 on "pc", each with 60 s and cheat 9
    /// counted once, become one entry with 120 s and cheat 9 counted 2. Storage is rewritten only
    /// after the API call succeeds; on failure the exception is logged and the stored entries are
    /// left for the next attempt.
    /// </summary>
    private async Task UploadStats()
    {
        try
        {
            var userStats = await _userStatService.LoadAsync();
            userStats.GameStats = userStats.GameStats
                .GroupBy(g => (g.GameId, g.PlatformName))
                .Select(gameGrp => new GameStatUploadDto
                {
                    GameId = gameGrp.Key.GameId,
                    PlatformName = gameGrp.Key.PlatformName,
                    StartCount = gameGrp.Sum(x => x.StartCount),
                    PlaytimeSeconds = gameGrp.Sum(x => x.PlaytimeSeconds),
                    CheatStats = gameGrp.SelectMany(x => x.CheatStats)
                        .GroupBy(cs => cs.CheatId)
                        .Select(cheatGrp => new CheatStatUploadDto
                        {
                            CheatId = cheatGrp.Key,
                            ActivationCount = cheatGrp.Sum(x => x.ActivationCount)
                        })
                        .ToList(),
                    AttemptedCheatStats = gameGrp.SelectMany(x => x.AttemptedCheatStats)
                        .GroupBy(cs => cs.CheatId)
                        .Select(cheatGrp => new CheatStatUploadDto
                        {
                            CheatId = cheatGrp.Key,
                            ActivationCount = cheatGrp.Sum(x => x.ActivationCount)
                        })
                        .ToList(),
                })
                .ToList();

            await _cytavanApiStatsClient.UploadGameStatisticsAsync(userStats.GameStats);

            // The list is cleared only after a successful upload, so the same stats are not sent
            // twice.
            userStats.GameStats.Clear();
            await _userStatService.SaveAsync(userStats);
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when uploading. {ErrorMessage}", ExceptionHelpers.GetExceptionMessage(ex, nameof(UploadStats)));
        }
    }
}
