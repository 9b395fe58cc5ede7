/*
 * Serves game explore data to the client. Filter options are fetched from the API, merged into the
 * local context and read back from it. GetById and the alphabetical list use cached games before
 * they call the API, while search, popular, random and upcoming lists come from the API only.
 * Favourite flags are set by one awaited MobileAppService call per item, so a long list means many
 * sequential calls. Calls to GetFromJsonAsync outside a continuation throw on an HTTP error
 * status.
 */
using System.Net.Http.Json;
using Mapster;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Admin;
using Cytavan.Models.Enums;
using Cytavan.Models.FilterEntries;
using Cytavan.Models.Game;
using Cytavan.Models.Helpers;
using Cytavan.Models.Spotify;

namespace Cytavan.Client.Services.Clients;

/// <summary>
/// Reads from the local CytavanDbContext where a method has a cache path, otherwise calls the API,
/// and fills IsFavorite from MobileAppService.
/// </summary>
public class GameClientService(HttpClient httpClient, CytavanDbContext cytavanDbContext, MobileAppService mobileAppService) : IGameClientService
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly CytavanDbContext _cytavanDbContext = cytavanDbContext;
    private readonly MobileAppService _mobileAppService = mobileAppService;

    /// <summary>
    /// Runs three fetch-and-merge passes in sequence: categories, platforms, then top picks. Each
    /// continuation inserts only the rows whose Id Find cannot locate, saves, and returns the Local
    /// view assigned before the call, which by then includes the new rows. A failed request, an
    /// exception or a null body is absorbed by the continuation and gives an empty set for that
    /// part, even when the local cache already holds rows.
    /// </summary>
    public async Task<GameExploreFilterModel> GameExploreFilterAsync()
    {
        var filterModel = new GameExploreFilterModel();

        var gameCategories = _cytavanDbContext.GameCategories.Local.AsQueryable();

        gameCategories = await _httpClient.GetFromJsonAsync<List<GameCategoryDto>>(EndPoints.Game.GetGameCategoriesToCustomFilterStreamer).ContinueWith(gc =>
        {
            if (!gc.IsCompletedSuccessfully || gc.Result is null)
            {
                return Array.Empty<GameCategoryDto>().AsQueryable();
            }

            _cytavanDbContext.GameCategories.AddRange(gc.Result.Where(c => _cytavanDbContext.GameCategories.Find(c.Id) is null));
            _cytavanDbContext.SaveChanges();

            return gameCategories;
        });

        var gamePlatforms = _cytavanDbContext.GamePlatforms.Local.AsQueryable();

        gamePlatforms = await _httpClient.GetFromJsonAsync<List<GamePlatformDto>>(EndPoints.Game.GetGamePlatformsForCustomFilterStreamer).ContinueWith(gp =>
        {
            if (!gp.IsCompletedSuccessfully || gp.Result is null)
            {
                return Array.Empty<GamePlatformDto>().AsQueryable();
            }

            _cytavanDbContext.GamePlatforms.AddRange(gp.Result.Where(p => _cytavanDbContext.GamePlatforms.Find(p.Id) is null));
            _cytavanDbContext.SaveChanges();

            return gamePlatforms;
        });

        var topPicks = _cytavanDbContext.StreamerTopPicks.Local.AsQueryable();

        topPicks = await _httpClient.GetFromJsonAsync<List<StreamerTopPickDto>>(EndPoints.Game.GetStreamerTopPicks).ContinueWith(stp =>
        {
            if (!stp.IsCompletedSuccessfully || stp.Result is null)
            {
                return Enumerable.Empty<StreamerTopPickDto>().AsQueryable();
            }

            _cytavanDbContext.StreamerTopPicks.AddRange(stp.Result.Where(t => _cytavanDbContext.StreamerTopPicks.Find(t.Id) is null));
            _cytavanDbContext.SaveChanges();

            return topPicks;
        });

        // ToList materialises the Local views here, after all three merges have saved.
        filterModel.GameCategoryDtos = gameCategories.ToList();
        filterModel.GamePlatforms = gamePlatforms.ToList();
        filterModel.TopPicks = topPicks.ToList();

        return filterModel;
    }

    /// <summary>
    /// A cached game is returned as a Mapster copy. A fetched game is added to the context and
    /// saved before it is returned, so later calls for the same id are served from the database.
    /// </summary>
    public async Task<GameDto?> GetById(long id)
    {
        var existingGame = _cytavanDbContext.Games.FirstOrDefault(x => x.Id == id);
        if (existingGame != null)
        {
            return existingGame.Adapt<GameDto>();
        }

        var game = await _httpClient.GetFromJsonAsync<GameDto>(EndPoints.Game.GetById + $"?id={id}");
        if (game is null)
        {
            return null;
        }

        _cytavanDbContext.Games.Add(game);
        await _cytavanDbContext.SaveChangesAsync();

        return game;
    }

    /// <summary>
    /// Builds the query string by hand. Both id lists are sent under the same gameIds[] key, each
    /// list as one comma-joined value. Example: searchString "a b", pIds [1,2] and gIds [5] give
    /// ?searchString=a%20b&amp;gameIds[]=1,2&amp;gameIds[]=5&amp;sortBy= followed by the enum name
    /// of order.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>?> GameSearchAsync(IJSRuntime jsRuntime, string? searchString, List<long>? pIds, List<long>? gIds, GameSearchSort order)
    {
        string query = string.Empty;

        // A list that is empty but not null still takes this branch and adds nothing to the query.
        if (pIds != null || gIds != null)
        {
            char? firstInGameIdsMark = (pIds is not null || gIds is not null) ? '&' : null;
            // The separator is set when either list has more than one id, and it is written only
            // between items after the first, so its null value is never emitted.
            char? inGameIdsListMark = (pIds?.Count > 1 || gIds?.Count > 1) ? ',' : null;
            char? firstInSortByMark = '&';

            string pIdsString = string.Empty;
            string gIdsString = string.Empty;

            string searchStringStr = $"?searchString={Uri.EscapeDataString(searchString ?? string.Empty)}";

            for (var i = 0; i < pIds?.Count; i++)
            {
                if (pIds.Count == 1 || i == 0)
                {
                    pIdsString += $"{firstInGameIdsMark}gameIds[]={pIds[i]}";
                }
                else
                {
                    pIdsString += $"{inGameIdsListMark}{pIds[i]}";
                }
            }

            for (var i = 0; i < gIds?.Count; i++)
            {
                if (gIds.Count == 1 && i <= 0)
                {
                    gIdsString += $"{firstInGameIdsMark}gameIds[]={gIds[i]}";
                }
                else if (i == 0)
                {
                    gIdsString += $"{firstInGameIdsMark}gameIds[]={gIds[i]}";
                }
                else
                {
                    gIdsString += $"{inGameIdsListMark}{gIds[i]}";
                }
            }

            query += $"{searchStringStr}{pIdsString}{gIdsString}{firstInSortByMark}sortBy={order}";
        }
        else
        {
            query += $"?searchString={Uri.EscapeDataString(searchString ?? string.Empty)}&sortBy={order}";
        }

        var results = await _httpClient.GetFromJsonAsync<List<GameExploreSearchResultDto>>(EndPoints.Game.SearchGameByName + query);

        if (results != null)
        {
            foreach (var result in results)
            {
                var favorite = await _mobileAppService.IsFavoriteAsync(jsRuntime, result.Id);
                result.IsFavorite = favorite;
            }
        }

        return results;
    }

    /// <summary>
    /// Cached confirmed games are returned sorted by name, without a favourite lookup. Only when
    /// none are cached does the method fetch the user's preferences for the user id, request the
    /// alphabetical list for that user and set the favourites. A null preferences or list response
    /// gives null.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>?> GetGamesOrderedByAlpahbet(IJSRuntime jsRuntime)
    {
        List<GameExploreSearchResultDto> results = [.. _cytavanDbContext.Games.Where(g => g.GameStatus == GameStatus.Confirmed).OrderBy(g => g.Name).Select(g => g.Adapt<GameExploreSearchResultDto>())];

        if (results.Any() == false)
        {
            var user = await _httpClient.GetFromJsonAsync<UserPreferencesDto>(EndPoints.User.GetUserPreferences);

            if (user is null)
            {
                return null;
            }

            var gameFilterResult = await _httpClient.GetFromJsonAsync<List<GameExploreSearchResultDto>>(EndPoints.Game.AllOrderedByAlphabet + $"?userId={user.Id}");

            if (gameFilterResult is null)
            {
                return null;
            }

            foreach (var game in gameFilterResult)
            {
                var favorite = await _mobileAppService.IsFavoriteAsync(jsRuntime, game.Id);
                game.IsFavorite = favorite;
            }

            await _cytavanDbContext.SaveChangesAsync();

            var list = new List<GameExploreSearchResultDto>(gameFilterResult);

            return list;
        }
        return [.. results];
    }

    /// <summary>
    /// Always fetched from the API; nothing is cached.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>?> GetPopularGamesAsync(IJSRuntime jsRuntime)
    {
        var results = await _httpClient.GetFromJsonAsync<List<GameExploreSearchResultDto>>(EndPoints.Game.GetPopularGames);

        if (results != null)
        {
            foreach (var result in results)
            {
                var favorite = await _mobileAppService.IsFavoriteAsync(jsRuntime, result.Id);
                result.IsFavorite = favorite;
            }
        }

        return results;
    }

    /// <summary>
    /// Uses GetAsync rather than GetFromJsonAsync, so a non-success status gives null instead of an
    /// exception.
    /// </summary>
    public async Task<GameExploreSearchResultDto?> GetRandomGame(IJSRuntime jsRuntime)
    {
        var response = await _httpClient.GetAsync(EndPoints.Game.GetRandomGame);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<GameExploreSearchResultDto>();

            if (result != null)
            {
                var favorite = await _mobileAppService.IsFavoriteAsync(jsRuntime, result.Id);
                result.IsFavorite = favorite;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// Hands the favourite flag to MobileAppService; the database context is not touched.
    /// </summary>
    public async Task SetIsFavorite(IJSRuntime _jsRuntime, long id, bool isFavorite)
    {
        await _mobileAppService.SetIsFavorite(_jsRuntime, id, isFavorite);
    }

    /// <summary>
    /// The local ViewCount is raised only for a cached game, after any non-null response whatever
    /// its status code, which keeps the cache close to the server count.
    /// </summary>
    public async Task CountViewerAsync(long gameId)
    {
        var response = await _httpClient.PostAsync(EndPoints.Game.CountViewer + $"?gameId={gameId}", null);

        if (response == null)
        {
            return;
        }

        var existingGame = _cytavanDbContext.Games.FirstOrDefault(x => x.Id == gameId);

        if (existingGame != null)
        {
            existingGame.ViewCount++;

            _cytavanDbContext.Games.Update(existingGame);
            await _cytavanDbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Fills favourites per item in the same way as GetPopularGamesAsync, over the upcoming
    /// results.
    /// </summary>
    public async Task<IEnumerable<GameExploreUpcomingResultDto>?> GetUpcomingGamesAsync(IJSRuntime jsRuntime)
    {
        var results = await _httpClient.GetFromJsonAsync<List<GameExploreUpcomingResultDto>>(EndPoints.Game.UpcomingGames);

        if (results != null)
        {
            foreach (var result in results)
            {
                var favorite = await _mobileAppService.IsFavoriteAsync(jsRuntime, result.Id);
                result.IsFavorite = favorite;
            }
        }

        return results;
    }
}
