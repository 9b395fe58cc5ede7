/*
 * Declares the game queries that the UI and services share: one game's details and versions,
 * search and explore listings, favourites, installed games, home tiles and counts. Every member is
 * asynchronous. The list queries share an optional search string, platform and category id
 * filters, and a sort that defaults to Alphabetical.
 */
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Models;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>Games read from the synced local data, with the user's favourites and installed games.</summary>
public interface IGameClientService
{
    /// <summary>
    /// ActiveGameService treats null as "no such game" and keeps its current selection.
    /// </summary>
    Task<GameDetailsModel?> GetGameDetailsAsync(long gameId);
    Task<TgvSyncDto?> GetLastestVersionForGameAsync(long gameId);
    Task<GameTgvListDto?> GetVersionsForGameAsync(long gameId);
    /// <summary>
    /// Takes an IJSRuntime, as SetIsFavorite does, so an implementation can reach the page.
    /// </summary>
    Task<List<GameExploreSearchResultDto>> GameSearchAsync(IJSRuntime jSRuntime, string? searchString, List<long>? platformFilters, List<long>? categoryFilters, GameSearchSort sort);
    Task<GameExploreFilterModel> GameExploreFilterAsync();
    Task<GameExploreDefaultOverviewDto> GameExploreOverviewAsync();
    Task SetIsFavorite(IJSRuntime jSRuntime, long gameId, bool isFavorite);
    Task<List<GameExploreSearchResultDto>> GetFavoriteGamesAsync(string? searchString = null, List<long>? platformFilters = null, List<long>? categoryFilters = null, GameSearchSort sort = GameSearchSort.Alphabetical);
    Task ClearAllFavorites();
    /// <summary>
    /// A call with no arguments resolves to the parameterless overload at GetInstalledGamesAsync()
    /// returning tiles; CompanionAppService passes null to reach this one.
    /// </summary>
    Task<List<GameExploreSearchResultDto>> GetInstalledGamesAsync(string? searchString = null, List<long>? platformFilters = null, List<long>? categoryFilters = null, GameSearchSort sort = GameSearchSort.Alphabetical);
    Task<List<GameExploreSearchResultDto>> GetLatestUpdatesAsync(LatestUpdatesLists latestUpdatesList);
    Task<List<GameTileClientDto>> GetHomeGamesAsync(int count);
    Task<List<(string, long)>> GetFreeCheatsGamesAsync();
    /// <summary>
    /// Both counts come back as double.
    /// </summary>
    Task<(double GamesCount, double CheatsCount)> GetGamesAndCheatsCountAsync();
    Task<double> GetFreeCheatsCountAsync();
    Task<List<GameTileClientDto>> GetLastPlayedGamesAsync();
    Task<List<GameTileClientDto>> GetFavoriteGameTilesAsync(int? count = null);
    Task<List<GameTileClientDto>> GetInstalledGamesAsync();
    Task<int> GetFreeGamesCountAsnyc();
    Task<List<GameTileClientDto>> GetRandomOrderFreeGamesAsync(int? numOfGamesToReturn = null);
    /// <summary>
    /// Takes a localizer so search entries can carry localized text.
    /// </summary>
    Task<List<GameSearchEntry>> GetGamesForSearchAsync(IStringLocalizer localizer);
}
