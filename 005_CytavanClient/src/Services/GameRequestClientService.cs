/*
 * Reads and changes game requests through the API client and keeps a copy of them in the local
 * sync store, which the filter and search methods read. UpdateSyncGameRequestsAsync writes API
 * results into the store as byte-coded GameRequestSyncDto rows. GetFromLocalDbAsync and
 * GetGameRequestsForSearchAsync read those rows back and turn the bytes into enums again. Local
 * reads see only what the last sync saved.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Security.Claims;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using FluentValidation;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.Client.Services;

public class GameRequestClientService : IGameRequestClientService
{
    private readonly CytavanClientAuthenticationStateProvider _authProvider;
    private readonly Microsoft.Extensions.Logging.ILogger<GameRequestClientService> _logger;

    private readonly HttpClient _httpClient;
    private readonly CytavanApiGameRequestClient _apiClient;
    private readonly SyncDataService _dataService;

    /// <summary>
    /// Each instance takes an HttpClient from the pool and builds its own API client on it, with
    /// the shared base URI and authProvider.
    /// </summary>
    public GameRequestClientService(CytavanClientAuthenticationStateProvider authProvider, Microsoft.Extensions.Logging.ILogger<GameRequestClientService> logger, SyncDataService dataService)
    {
        _authProvider = authProvider;
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _apiClient = new CytavanApiGameRequestClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
        _logger = logger;
        _dataService = dataService;
    }

    public async Task<IEnumerable<GameRequestDto>> GetFromApiAsync()
    {
        try
        {
            var res = await _apiClient.SearchGameRequestsAsync();
            return res.Result;
        }
        catch (Exception ex)
        {
            // Only the message is logged, and the empty list is returned on failure, so an API
            // error and a search with no hits look the same to callers.
            _logger.LogError("{Message}", ex.Message);
            return [];
        }
    }

    public async Task<GameRequestDto?> GetFromApiByIdAsync(long requestId)
    {
        try
        {
            var res = await _apiClient.GetGameRequestByIdAsync(requestId);
            return res.Result;
        }
        catch (Exception ex)
        {
            _logger.LogError("{Message}", ex.Message);
            // Any exception ends as null after logging, so null covers failure as well as a
            // missing result.
            return null;
        }
    }

    public async Task<IEnumerable<GameRequestDto>> GetFromLocalDbAsync(FilterGameRequestModel filterModel)
    {
        // Normalize the search string
        filterModel.SearchString = string.IsNullOrWhiteSpace(filterModel.SearchString) ? null : filterModel.SearchString.Trim();

        // A search of one or two characters returns nothing instead of matching widely, while a
        // null or blank search skips keyword filtering; the caller's SearchString has already been
        // overwritten with the trimmed value or null.
        if (!string.IsNullOrWhiteSpace(filterModel.SearchString) && filterModel.SearchString.Length < 3)
        {
            return [];
        }

        var localDb = await _dataService.LoadAsync(true);
        if (localDb.Data?.GameRequests == null)
        {
            return [];
        }

        // Splitting on spaces with empties dropped turns "half  life" into ["half", "life"]; a
        // title matches only if it contains every keyword, ignoring case, so "Half-Life 2"
        // matches.
        var keywords = filterModel.SearchString?.Trim()
                           .Split(' ', StringSplitOptions.RemoveEmptyEntries)
                           .ToList() ?? [];

        // An empty state list means no state filter; otherwise the stored state byte must equal
        // one of the selected enum values.
        var stateInts = filterModel.States
                            .Select(s => (int)s)
                            .ToList() ?? [];

        // The query is not materialized, so filtering and mapping run each time the caller
        // enumerates it, and a missing VotingStartDate becomes the UTC time at that moment.
        return localDb.Data.GameRequests
                      .Where(gr =>
                             {
                                 // A null title fails every non-empty keyword search, and inactive
                                 // rows are left out even with no filter at all.
                                 var matchesKeywords =
                                     !keywords.Any() || keywords.All(x => gr.GameTitle?.Contains(x, StringComparison.InvariantCultureIgnoreCase) ?? false);

                                 var matchesStates =
                                     !stateInts.Any() || stateInts.Any(st => gr.State == st);

                                 return matchesKeywords
                                        && matchesStates
                                        && gr.IsActive;
                             })
                      .Select(gr => new GameRequestDto
                      {
                          Id = gr.Id,
                          GameTitle = gr.GameTitle,
                          RequestState = (GameRequestStates) gr.State,
                          RequestReason = gr.Reason.HasValue ? (GameRequestReasons?) gr.Reason.Value : null,
                          CoverUri = gr.CoverUri,
                          VotingStartDate = gr.VotingStartDate ?? DateTime.UtcNow
                      });
    }

    /// <summary>
    /// Unlike the read methods, the vote calls have no try/catch, so API and network exceptions
    /// reach the caller.
    /// </summary>
    public async Task RemoveVoteOnGameRequestAsync(long gameRequestId)
    {
        await _apiClient.RemoveVoteOnGameRequestAsync(gameRequestId);
    }

    public async Task VoteOnGameRequestAsync(GameRequestVoteDto gameRequestVoteDto)
    {
        await _apiClient.VoteOnGameRequestAsync(gameRequestVoteDto);
    }

    public async Task UpdateSyncGameRequestsAsync(IEnumerable<GameRequestDto> requests)
    {
        // Load / create local sync DB
        var localDb = await _dataService.LoadAsync(true);
        // With no data object, the new list is dropped and nothing is saved.
        if (localDb.Data is null)
        {
            return;
        }

        // The stored list is replaced, not merged, so requests missing from the input disappear
        // locally; enums are narrowed to bytes and a null reason stays null.
        localDb.Data.GameRequests = requests.Select(gr => new GameRequestSyncDto()
                                   {
                                       Id            = gr.Id,
                                       GameTitle     = gr.GameTitle,
                                       CoverUri      = gr.CoverUri,
                                       Weight        = gr.Weight,
                                       State         = (byte) gr.RequestState,
                                       Reason        = gr.RequestReason.HasValue ? (byte) gr.RequestReason : null,
                                       VotingStartDate = gr.VotingStartDate,
                                       ChangeDate = gr.ChangeDate,
                                       IsActive = gr.IsActive
                                   })
                                   .ToList();

        await _dataService.SaveAsync(localDb);
    }

    public async Task<List<GameSearchEntry>> GetGameRequestsForSearchAsync(IStringLocalizer localizer)
    {
        ClientHelpers.MapLanguageCode(System.Globalization.CultureInfo.CurrentUICulture.Name);

        var localDb = await _dataService.LoadAsync(true);
        if (localDb.Data?.GameRequests == null)
        {
            return [];
        }

        // Localize all possible status texts up front
        var statusTexts = new Dictionary<byte, string>
        {
            [(byte) GameRequestStates.Undecided] = localizer[GameRequestStates.Undecided.GetFullName()], // 1
            [(byte) GameRequestStates.NotPlayed] = localizer[GameRequestStates.NotPlayed.GetFullName()], // 2
            [(byte) GameRequestStates.Completed] = localizer[GameRequestStates.Completed.GetFullName()], // 3
            [(byte) GameRequestStates.Gave]      = localizer[GameRequestStates.Gave.GetFullName()]       // 4
        };

        // Admin-abandoned and inactive requests are left out. Every remaining row needs one of the
        // four states keyed in statusTexts, because the indexer throws KeyNotFoundException for
        // any other byte. ToList runs the query now, and each entry gets GameStatus.Undecided.
        return localDb.Data.GameRequests
                      .Where(gr => gr.State != (byte) GameRequestStates.AdminAbandoned && gr.IsActive)
                      .Select(gr => new GameSearchEntry
                      {
                          Id        = gr.Id,
                          Title     = gr.GameTitle,
                          AllTitles = gr.GameTitle is null ? null : new List<string?> { gr.GameTitle },

                          CoverImageUrl = gr.CoverUri,

                          GameStatus        = GameStatus.Undecided,
                          GameRequestStatus = (GameRequestStates) gr.State,

                          StatusText = statusTexts[gr.State]
                      })
                      .ToList();
    }
}
