/*
 * Fetches one guide's details in the background, caches the latest result and announces it through
 * OnGuideUpdated. StartFetchingGuideDetails cancels any earlier fetch and starts a new one under a
 * one-slot semaphore. FetchGuideDetails stores the result and raises the event, and
 * GetGuideDetailsAsync serves the cache or waits for the running fetch. The cache, its guide ID,
 * and the current task and token source are shared between these calls.
 */
using System.Security.Claims;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Components.Authorization;
using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Models.Enums;
using Cytavan.Models.Guides;

namespace Cytavan.Client.Services;

/// <summary>
/// A service to fetch guides from the Cytavan API.
/// </summary>
class GuideClientService
{
    private readonly Microsoft.Extensions.Logging.ILogger<GuideClientService>? _logger;
    private readonly HttpClient _httpClient;
    
    private readonly CytavanApiGameClient _apiClient;
    
    private readonly SemaphoreSlim        _guideFetchingTaskLock;
    /// <summary>
    /// Both stay null until the first StartFetchingGuideDetails call; the semaphore guards their
    /// replacement.
    /// </summary>
    private          CancellationTokenSource _guideFetchingTaskCts;
    private          Task                    _guideFetchingTask;
    
    private GuideDetailsDto _guideDetailsDto;
    private long _guideDetailsId;

    public event EventHandler<GuideDetailsDto>? OnGuideUpdated;
    
    public GuideClientService(CytavanClientAuthenticationStateProvider authProvider, Microsoft.Extensions.Logging.ILogger<GuideClientService>? logger = null)
    {
        _logger = logger;
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _apiClient = new CytavanApiGameClient(GlobalConfigs.BaseApiUri, _httpClient, authProvider);
        
        _guideFetchingTaskLock = new SemaphoreSlim(1, 1);
        _guideFetchingTaskCts = null!;
        _guideFetchingTask = null!;
    }
    
    /// <summary>
    /// Returns the cached guide only when it is the guide asked for in that language. Otherwise it waits
    /// for any running fetch and still returns null, so a fetched guide reaches callers only
    /// through OnGuideUpdated.
    /// </summary>
    public async Task<GuideDetailsDto?> GetGuideDetailsAsync(long guideId, long languageId)
    {
        // The cache is checked without taking the lock. The language comes from the fetched DTO,
        // since the fetch itself sends no language.
        if (_guideDetailsDto is not null && _guideDetailsId == guideId && _guideDetailsDto.LanguageId == languageId)
        {
            return _guideDetailsDto;
        }

        // Waiting only orders this call after the current fetch; it neither starts a fetch nor
        // reads the cache again.
        await _guideFetchingTaskLock.WaitAsync();

        try
        {
            if (_guideFetchingTask is not null)
            {
                await _guideFetchingTask;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when starting game. {ErrorMessage}", ex.GetExceptionMessage(nameof(StartFetchingGuideDetails)));
        }
        finally
        {
            _guideFetchingTaskLock.Release();
        }


        return null;
    }
    
    public async Task StartFetchingGuideDetails(long guideId)
   {
       // No fetch starts for a missing or anonymous user, so the cache and the event stay
       // unchanged.
       if (CytavanClientAuthenticationStateProvider.CurrentUser == null
           || CytavanClientAuthenticationStateProvider.CurrentUser.AccountType == AccountTypes.Anonymous)
       {
           return;
       }
       
       await _guideFetchingTaskLock.WaitAsync();

       try
       {
           if (_guideFetchingTask is not null)
           {
               // The earlier task is cancelled and dropped, not awaited; it ends on its own once
               // its token is honoured.
               if (_guideFetchingTaskCts != null && !_guideFetchingTaskCts.IsCancellationRequested)
               {
                   _guideFetchingTaskCts.Cancel();
               }

               _guideFetchingTask = null!;
           }

           _guideFetchingTaskCts = new CancellationTokenSource();
           // Task.Run keeps the fetch off the caller's context, so OnGuideUpdated may fire on a
           // thread-pool thread.
           _guideFetchingTask    = Task.Run(async () => await FetchGuideDetails(guideId, _guideFetchingTaskCts.Token));
       }
       catch (Exception ex)
       {
           _logger?.LogError("Error when starting game. {ErrorMessage}", ex.GetExceptionMessage(nameof(StartFetchingGuideDetails)));
       }
       finally
       {
           _guideFetchingTaskLock.Release();
       }
   }
    
    private async Task FetchGuideDetails(long guideId, CancellationToken cancellationToken)
    {
        try
        {
            var res = await _apiClient.GetGuideDetailsAsync(guideId, "application/x-msgpack", cancellationToken);

            // Only 200 updates the cache and raises the event; 204 just logs a warning and other
            // codes do nothing. A cancelled call ends in the catch below and is logged as an
            // error.
            if (res.StatusCode == 200)
            {
                _guideDetailsDto = res.Result;
                _guideDetailsId = guideId;
                OnGuideUpdated?.Invoke(this, _guideDetailsDto);
            }
            else if (res.StatusCode == 204)
            {
                _logger?.LogWarning("No guide details found for guide ID {GuideId}.", guideId);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError("Error when fetching guide details. {ErrorMessage}", ex.GetExceptionMessage(nameof(FetchGuideDetails)));
        }
    }
}
