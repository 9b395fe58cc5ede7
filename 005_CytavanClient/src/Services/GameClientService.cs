/*
 * Answers game catalogue queries for the client's pages from the locally synced data and the
 * stored user profile. Each public method loads LocalDb through SyncDataService, and the profile
 * where needed, on every call. It passes games through GetGames and versions through GetVersions,
 * which decide prerelease visibility by team role and hide the YourGameId entry, then projects
 * them into tile, search or detail DTOs whose name and cover follow the current UI language with a
 * language id 1 fallback. The search-style methods share one pipeline: keyword, platform and
 * category filters, an optional ordering, projection, dropping games without cheats, then a name
 * sort for Alphabetical. Writes are limited to favorites, which are saved to the profile and
 * pushed to the overlay or mobile app, and to the remembered platform per game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MobileAppConnectivity;
using MobileAppConnectivity.Models;
using Microsoft.Extensions.Localization;
using OverlayConnectivity;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.CompanionApps;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.Client.Services;

/// <summary>
/// Keeps no catalogue of its own; all state lives in the LocalDb returned by SyncDataService and in
/// profile storage, so every method works on whatever LoadAsync returns at the moment it is called.
/// </summary>
public class GameClientService(
    SyncDataService syncDataService,
    UserProfileStorageService profileService,
    AppServer appConnectionServer,
    OverlayServer overlayConnectionServer) : IGameClientService
{
    /// <summary>
    /// Every public method calls LoadAsync on this service on entry rather than caching;
    /// GetLastestVersionForGameAsync is the only method here that saves LocalDb back.
    /// </summary>
    private readonly SyncDataService _dataService = syncDataService;
    private readonly UserProfileStorageService _profileService = profileService;
    /// <summary>
    /// Used only by ClearAllFavorites, which tells the mobile app which games lost their favorite
    /// flag.
    /// </summary>
    private readonly AppServer _appConnectionServer = appConnectionServer;
    /// <summary>
    /// Receives a GameStatusDto from SetIsFavorite and ClearAllFavorites after the profile has been
    /// saved.
    /// </summary>
    private readonly OverlayServer _overlayConnectionServer = overlayConnectionServer;

    /// <summary>
    /// Builds the full detail model for one game, or returns null when the sync data has never
    /// loaded or no visible game has this id. Publishers, developers and categories are resolved by
    /// id from the synced lookup tables, platforms come from the game's visible versions ordered by
    /// id, and names, covers, hint, retirement text and affiliate data follow the current UI
    /// language.
    /// </summary>
    public async Task<GameDetailsModel?> GetGameDetailsAsync(long gameId)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();

        if (localDb.Data == null)
        {
            // DataSync never loaded
            return null;
        }

        // The profile supplies IsFavorite below. In the projection the hint falls back to language
        // id 1, the retired reason falls back from its translation to its plain Text, and
        // HasFreeCheats is true only while the free window is open: start set and not in the
        // future, end missing or still ahead.
        var userProfile = await _profileService.LoadAsync();

        // Passes true so the GameExploreConstants.YourGameId entry can still be opened. The result
        // is null when no game, including prerelease games for team users, has this id.
        var gameDetails = GetGames(localDb, true)
            .Where(g => g.Id == gameId)
            .Select(g => new GameDetailsModel
            {
                Id = g.Id,
                Name = GetGameName(g, languageId),
                CoverUri = GetGameCoverUri(g, languageId),
                CheatCount = GetCheatCount(g),
                PublisherNames = localDb.Data.GamePublishers
                    .Where(p => g.PublisherIds.Contains(p.Id))
                    .Select(p => p.Name)
                    .ToList(),
                DeveloperNames = localDb.Data.GameDevelopers
                    .Where(d => g.DeveloperIds.Contains(d.Id))
                    .Select(d => d.Name)
                    .ToList(),
                ReleaseYear = g.ReleaseYear,
                Platforms = localDb.Data.GamePlatforms
                    .Where(p => GetVersions(g).Any(tgv => tgv.GamePlatformId == p.Id))
                    .OrderBy(gp => gp.Id)
                    .ToList(),
                Categories = localDb.Data.GameCategories
                    .Where(c => g.CategoryIds.Contains(c.Id))
                    .ToList(),
                Hint = g.Hints.Where(gh => gh.LanguageId == languageId).Select(gh => gh.Hint).FirstOrDefault()
                       ?? g.Hints.Where(gh => gh.LanguageId == 1).Select(gh => gh.Hint).FirstOrDefault(),
                IsFavorite = userProfile.FavoriteGameIds.Contains(g.Id),
                IsInstalled = localDb.InstalledGameIds.Contains(g.Id),
                Versions = GetVersions(g),
                GamePassStartDate = g.GamePassStartDate,
                GamePassEndDate = g.GamePassEndDate,
                FreeCheatsEndDate = g.FreeCheatsEndDate,
                HasFreeCheats = g.FreeCheatsStartDate != null && g.FreeCheatsStartDate <= DateTime.UtcNow && (g.FreeCheatsEndDate is null || g.FreeCheatsEndDate > DateTime.UtcNow),
                ForumCategoryId = g.ForumCategoryId,
                IsRetired = g.IsRetired,
                RetiredDate = g.RetiredReasonLink?.Date,
                RetiredReasonText = localDb.Data.RetiredReasons?
                    .Where(rr => rr.Id == g.RetiredReasonLink?.ReasonId)
                    .Select(rr => rr.Translations?
                        .Where(rrt => rrt.LanguageId == languageId)
                        .Select(rrt => rrt.Translation)
                        .FirstOrDefault() ?? rr.Text)
                    .FirstOrDefault(),
                AffiliateLinkUrl = GetAffiliateLinkUrl(g, languageId),
                AffiliateButtonText = GetAffiliateButtonText(g, languageId)
            })
            .FirstOrDefault();

        if (gameDetails is null)
        {
            return null;
        }

        // && binds tighter than ||, so this is three alternatives: start set, before now plus 14
        // days, and end in the future; no start and end in the future; start before now plus 14
        // days and no end. A null start makes the < test false. Example: start 10 days ahead with
        // no end passes the third case, while start 20 days ahead fails all three.
        if (gameDetails.GamePassStartDate is not null
            && gameDetails.GamePassStartDate < DateTime.UtcNow.AddDays(14)
            && gameDetails.GamePassEndDate > DateTime.UtcNow
            || gameDetails.GamePassStartDate is null
            && gameDetails.GamePassEndDate > DateTime.UtcNow
            || gameDetails.GamePassStartDate < DateTime.UtcNow.AddDays(14)
            && gameDetails.GamePassEndDate is null)
        {
            // Add Phone/Consoles if needed
            var gamePlatformPassPhone = localDb.Data.GamePlatforms?.FirstOrDefault(p => p.Id == 14);
            // Platform 14 is added only when the synced platform table holds it; a null table or
            // missing entry leaves Platforms unchanged.
            if (gamePlatformPassPhone != null)
            {
                // Platforms is the list built by ToList in the projection, so adding here changes
                // only this result, not the synced platform table.
                gameDetails.Platforms.Add(gamePlatformPassPhone);
            }
        }

        return gameDetails;
    }

    /// <summary>
    /// Picks the newest visible version of a game, preferring the platform last stored for that
    /// game, then platform 1, then any platform. Returns null when the game is not visible or has
    /// no versions.
    /// </summary>
    public async Task<TgvSyncDto?> GetLastestVersionForGameAsync(long gameId)
    {
        // Platform priority: preferred platform > PC > latest overall
        var localDb = await _dataService.LoadAsync();
        // LastSelectedPlatformIdForGame maps game id to platform id; a missing key leaves the
        // preference null.
        long? prefPlatformId = localDb.LastSelectedPlatformIdForGame.TryGetValue(gameId, out var v)
            ? v
            : null;

        // versions is null when no visible game has this id, including when the sync data is
        // empty, and an empty list when the game has no versions.
        var versions = GetGames(localDb, true)
            .Where(g => g.Id == gameId)
            .Select(g => GetVersions(g).ToList())
            .FirstOrDefault();
        // Also reached when the preference is null, since no version matches a null platform.
        // Example: preference 3 with versions only on 1 and 5 switches to 1; versions only on 5
        // leave null, meaning any platform.
        if (versions is not null && !versions.Any(tgv => tgv.GamePlatformId == prefPlatformId))
        {
            // No versions of the game found on the preferred platform
            prefPlatformId = versions is not null && versions.Any(tgv => tgv.GamePlatformId == 1)
                ? 1
                : null;
        }
        // A null preference keeps every version; versions with equal TimeCreated keep their listed
        // order because OrderByDescending is stable.
        var result = versions?
            .Where(tgv => prefPlatformId is null || tgv.GamePlatformId == prefPlatformId)
            .OrderByDescending(tgv => tgv.TimeCreated)
            .FirstOrDefault();

        // Saves only when the result lies on a different platform than the one used for filtering,
        // which happens only after falling back to any platform. Example: versions only on
        // platform 5 give a result on 5, which is stored; on the next call the stored preference
        // matches and nothing is saved.
        if (result is not null && result.GamePlatformId != prefPlatformId)
        {
            localDb.LastSelectedPlatformIdForGame[gameId] = result.GamePlatformId;
            await _dataService.SaveAsync(localDb);
        }
        return result;
    }

    /// <summary>
    /// Returns every visible version of a game together with the platforms those versions run on,
    /// or null when the sync data never loaded. An unknown id yields an empty Versions list rather
    /// than null.
    /// </summary>
    public async Task<GameTgvListDto?> GetVersionsForGameAsync(long gameId)
    {
        var localDb = await _dataService.LoadAsync();

        if (localDb.Data == null)
        {
            // DataSync never loaded
            return null;
        }

        GameTgvListDto result = new()
        {
            GameId = gameId,
            Versions = GetGames(localDb, true)
                .Where(g => g.Id == gameId)
                .SelectMany(GetVersions)
                .ToList()
        };

        // Platforms is restricted to ids that appear in at least one version, projected to DTOs
        // and ordered by id; it is null when the synced platform table is null.
        var platformIdList = result.Versions.Select(tgv => tgv.GamePlatformId).Distinct().ToList();
        result.Platforms = localDb.Data.GamePlatforms?
            .Where(p => platformIdList.Contains(p.Id))
            .Select(p => new GamePlatformDto() { Id = p.Id, Name = p.Name, IconUri = p.IconUri })
            .OrderBy(gp => gp.Id).ToList();

        return result;
    }

    /// <summary>
    /// Searches the visible catalogue without the YourGameId entry, records the chosen filters as
    /// an analytics event through JS interop, and returns result DTOs for games with at least one
    /// cheat in their newest version. A null or empty filter list means no filtering on that axis.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>> GameSearchAsync(
        IJSRuntime jSRuntime,
        string? searchString,
        List<long>? platformFilters,
        List<long>? categoryFilters,
        GameSearchSort sort)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();

        var userProfile = await _profileService.LoadAsync();

        // Keywords are the trimmed search text split on spaces with empty pieces dropped; a blank
        // string yields an empty list and skips the title filter.
        var keywords = searchString?.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        var games = GetGames(localDb, false);

        if (keywords is not null && keywords.Any())
        {
            // A game matches when one of its title entries contains every keyword, each found
            // case-insensitively in that entry's Title or AlternativeTitle. Example: "dark souls"
            // matches an entry titled "Dark Souls III", but keywords split across two different
            // title entries of the same game do not match.
            games = games.Where(g => g.Titles is not null &&
                g.Titles.Any(gt => keywords.All(k => gt.Title?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true ||
                                                      gt.AlternativeTitle?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true)))
                .ToList();
        }

        if (platformFilters is not null && platformFilters.Any())
        {
            // Every selected platform must be covered by some visible version. Filter 14 is also
            // met by a version on platform 6 while the game's pass window is open now: start past
            // and end ahead, no start and end ahead, or start past and no end. Unlike the detail
            // view there is no 14-day lead, so a start 10 days ahead does not count here.
            games = games.Where(g => platformFilters.All(p => GetVersions(g).Any(v => v.GamePlatformId == p || (p == 14 && v.GamePlatformId == 6 && (g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate is null && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate is null))))).ToList();
        }

        if (categoryFilters is not null && categoryFilters.Any())
        {
            // Categories combine with AND: a game needs every selected category id, and a game
            // with null CategoryIds fails any category filter.
            games = games.Where(g => categoryFilters.All(c => g.CategoryIds is not null && g.CategoryIds.Contains(c))).ToList();
        }

        // Alphabetical is not handled here because the shown name depends on the UI language. Name
        // sorting is done after projection, and any other sort value keeps the synced order.
        switch (sort)
        {
            // Featured games first, then by descending TopGameUserCount.
            case GameSearchSort.TopGames:
                games = games.OrderByDescending(g => g.IsFeatured)
                                .ThenByDescending(g => g.TopGameUserCount)
                                .ToList();
                break;
            case GameSearchSort.LatestGames:
                // Newest ActiveDate first.
                games = games.OrderByDescending(g => g.ActiveDate).ToList();
                break;
        }

        // Builds the analytics label, e.g. "Platforms: A, B | Categories: C", from names in the
        // synced tables; it stays empty when neither filter has entries.
        var selectedPlatforms = "";
        if (platformFilters?.Count > 0)
        {
            var platformNames = localDb.Data.GamePlatforms.Where(x => platformFilters.Contains(x.Id)).Select(x => x.Name);
            selectedPlatforms += "Platforms: " + string.Join(", ", platformNames);
        }

        if (categoryFilters?.Count > 0)
        {
            if (selectedPlatforms.Length > 0)
            {
                selectedPlatforms += " | ";
            }
            var categoriesNames = localDb.Data.GameCategories.Where(x => categoryFilters.Contains(x.Id)).Select(x => x.Name);
            selectedPlatforms += "Categories: " + string.Join(", ", categoriesNames);
        }

        // The event is sent before the results are projected, so it is recorded even when the
        // search finds nothing.
        await MatomoProviderJs.TrackEvent(jSRuntime,
            MatomoEventConstants.EventCategoryGameSearch,
             MatomoEventConstants.EventActionGameSearch, selectedPlatforms);

        // CheatCount comes from the newest visible version; games whose newest version has no
        // cheats are dropped after projection, and Where keeps the order set by the switch above.
        var result = games
            .Select(g => new GameExploreSearchResultDto()
            {
                Id = g.Id,
                Name = GetGameName(g, languageId),
                CoverUri = GetGameCoverUri(g, languageId),
                CheatCount = GetCheatCount(g),
                IsFavorite = userProfile.FavoriteGameIds.Contains(g.Id),
                IsInstalled = localDb.InstalledGameIds.Contains(g.Id),
                Updated = g.LastUpdated,
                GameStatus = g.IsRetired ? GameStatus.Retired : GameStatus.Live,
                // Platform IDs only
                PlatformIds = GetVersions(g).Select(v => v.GamePlatformId).Distinct().OrderBy(gp => gp).ToList(),
                GamePassStartDate = g.GamePassStartDate, GamePassEndDate = g.GamePassEndDate
            }).Where(g => g.CheatCount > 0)
            .ToList();

        // Alphabetise when sorted by name
        
        if (sort == GameSearchSort.Alphabetical)
        {
            // OrderBy on strings uses the default comparer, which compares with the current
            // culture; a null Name sorts first.
            result = result.OrderBy(g => g.Name).ToList();
        }

        return result;
    }

    /// <summary>
    /// Lists every synced platform and category sorted by name for the filter panel, with empty
    /// lists when the sync data or either table is missing. Prerelease visibility does not apply
    /// here.
    /// </summary>
    public async Task<GameExploreFilterModel> GameExploreFilterAsync()
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        // The mapped language id is discarded; platform and category names are used as stored.
        ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();

        var platforms = localDb.Data?.GamePlatforms
            is not null ? localDb.Data.GamePlatforms.OrderBy(g => g.Name).Select(g => new GamePlatformDto { Id = g.Id, Name = g.Name, IconUri = g.IconUri }).ToList() : new List<GamePlatformDto>();
        var categories = localDb.Data?.GameCategories
            is not null ? localDb.Data.GameCategories.OrderBy(g => g.Name).Select(g => new GameCategoryDto { Id = g.Id, Name = g.Name, IconUri = g.IconUri }).ToList() : new List<GameCategoryDto>();

        return new GameExploreFilterModel
        {
            GameCategoryDtos = categories,
            GamePlatforms = platforms
        };
    }

    /// <summary>
    /// Builds the explore landing page from separate passes over the visible games: featured then
    /// popular, newest by ActiveDate, free-cheat category by popularity, favorites and installed
    /// games, plus the category list. None of these lists drops games without cheats.
    /// </summary>
    public async Task<GameExploreDefaultOverviewDto> GameExploreOverviewAsync()
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);
        var localDb = await _dataService.LoadAsync();

        var userProfile = await _profileService.LoadAsync();

        // Take8 and Take4 cap the top and latest lists; the favorites list also uses Take4 in
        // synced order, and the installed list is uncapped.
        var topGames = GetGames(localDb, false)
                            .OrderByDescending(g => g.IsFeatured)
                            .ThenByDescending(g => g.TopGameUserCount)
                            .Take(GameExploreConstants.Take8)
                            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
                            .ToList();

        var latestGames = GetGames(localDb, false)
                            .OrderByDescending(g => g.ActiveDate)
                            .Take(GameExploreConstants.Take4)
                            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
                            .ToList();
        // Free games (CategoryIds includes FreeCheats) sorted by user count
        var freeGames = GetGames(localDb, false)
                            .Where(g => g.CategoryIds is not null && g.CategoryIds.Contains(GameExploreConstants.FreeCheats))
                            .OrderByDescending(g => g.TopGameUserCount)
                            .Take(GameExploreConstants.Take8)
                            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
                            .ToList();

        // User's favorite games (up to 4)
        var favoriteGames = GetGames(localDb, false)
            .Where(g => userProfile.FavoriteGameIds.Contains(g.Id))
            .Take(GameExploreConstants.Take4)
            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
            .ToList();

        // Installed games
        var installedGames = GetGames(localDb, false)
            .Where(g => localDb.InstalledGameIds.Contains(g.Id))
            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
            .ToList();

        // GameCategories comes from GameExploreFilterAsync, which loads LocalDb again rather than
        // reusing localDb.
        var gameExploreOverview = new GameExploreDefaultOverviewDto()
        {
            TopGames = topGames,
            FavouriteGames = favoriteGames,
            FreeGames = freeGames,
            LatestGames = latestGames,
            GameCategories = (await GameExploreFilterAsync()).GameCategoryDtos,
            InstalledGames = installedGames
        };

        return gameExploreOverview;
    }

    /// <summary>
    /// Adds or removes one game from the profile's favorites, records an analytics event for the
    /// change, saves the profile and then tells the overlay. The save waits for the event call, so
    /// an exception from it leaves the change unsaved.
    /// </summary>
    public async Task SetIsFavorite(IJSRuntime jSRuntime, long gameId, bool isFavorite)
    {
        var userProfile = await _profileService.LoadAsync();

        if (isFavorite)
        {
            userProfile.FavoriteGameIds.Add(gameId);
            await MatomoProviderJs.TrackEvent(jSRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionFavoriteGame, $" Added {gameId} to Favorites");
        }
        else
        {
            userProfile.FavoriteGameIds.Remove(gameId);
            await MatomoProviderJs.TrackEvent(jSRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionUnfavoriteGame, $" Removed {gameId} from Favorites");
        }

        await _profileService.SaveAsync(userProfile);
        // The overlay is notified only after the save, with the game's id and the new flag.
        _overlayConnectionServer.SendDataToOverlay(new GameStatusDto(){GameId = gameId, MarkAsFavourite = isFavorite});
    }

    /// <summary>
    /// Same filter, sort and projection pipeline as GameSearchAsync, limited to games in the
    /// profile's favorites and without the analytics event. With the defaults it returns all
    /// visible favorites with cheats, sorted by name.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>> GetFavoriteGamesAsync(string? searchString = null,
            List<long>? platformFilters = null,
            List<long>? categoryFilters = null,
            GameSearchSort sort = GameSearchSort.Alphabetical)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();

        var userProfile = await _profileService.LoadAsync();

        var keywords = searchString?.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        // Stays a deferred query until a filter or sort materializes it; favorite ids that match
        // no visible game produce no row.
        var games = GetGames(localDb, false).Where(g => userProfile.FavoriteGameIds.Contains(g.Id));

        if (keywords is not null && keywords.Any())
        {
            games = games.Where(g => g.Titles is not null &&
                g.Titles.Any(gt => keywords.All(k => gt.Title?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true ||
                                                      gt.AlternativeTitle?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true))).ToList();
        }

        if (platformFilters is not null && platformFilters.Any())
        {
            games = games.Where(g => platformFilters.All(p => GetVersions(g).Any(v => v.GamePlatformId == p || (p == 14 && v.GamePlatformId == 6 && (g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate is null && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate is null))))).ToList();
        }

        if (categoryFilters is not null && categoryFilters.Any())
        {
            games = games.Where(g => categoryFilters.All(c => g.CategoryIds is not null && g.CategoryIds.Contains(c))).ToList();
        }

        
        switch (sort)
        {
            case GameSearchSort.TopGames:
                games = games.OrderByDescending(g => g.IsFeatured)
                                .ThenByDescending(g => g.TopGameUserCount)
                                .ToList();
                break;
            case GameSearchSort.LatestGames:
                games = games.OrderByDescending(g => g.ActiveDate).ToList();
                break;
        }

        var result = games
            .Select(g => new GameExploreSearchResultDto()
            {
                Id = g.Id,
                Name = GetGameName(g, languageId),
                CoverUri = GetGameCoverUri(g, languageId),
                CheatCount = GetCheatCount(g),
                IsFavorite = userProfile.FavoriteGameIds.Contains(g.Id),
                IsInstalled = localDb.InstalledGameIds.Contains(g.Id),
                Updated = g.LastUpdated,
                GameStatus = g.IsRetired ? GameStatus.Retired : GameStatus.Live,
                // Platform IDs only
                PlatformIds = GetVersions(g).Select(v => v.GamePlatformId).Distinct().OrderBy(gp => gp).ToList(),
                GamePassStartDate = g.GamePassStartDate, GamePassEndDate = g.GamePassEndDate
            })
            .Where(g => g.CheatCount > 0)
        .ToList();
        
        // Alphabetise when sorted by name
        
        if (sort == GameSearchSort.Alphabetical)
        {
            result = result.OrderBy(g => g.Name).ToList();
        }

        return result;
    }

    /// <summary>
    /// Clears every favorite, saves the profile, then notifies the mobile app with one entry per
    /// former favorite and the overlay with a single status.
    /// </summary>
    public async Task ClearAllFavorites()
    {
        var userProfile = await _profileService.LoadAsync();

        // Built before Clear: ToList copies the ids into DTOs now, so the message still lists
        // every game that was a favorite; built after Clear, it would be empty.
        ClientGamesListDto changedFavoritesDto = new()
        {
            ClientGames = userProfile.FavoriteGameIds.Select(g => new ClientGameDto()
            {
                GameId = g, IsFavourite = false
            }).ToList()
        };

        userProfile.FavoriteGameIds.Clear();

        await _profileService.SaveAsync(userProfile);
        _appConnectionServer.SendDataToMobileApp(changedFavoritesDto);
        // A single status with GameId 0 is sent rather than one per game.
        _overlayConnectionServer.SendDataToOverlay(new GameStatusDto(){GameId = 0, MarkAsFavourite = false});
    }

    /// <summary>
    /// Same pipeline as GetFavoriteGamesAsync but limited to ids in LocalDb.InstalledGameIds;
    /// results still drop games whose newest version has no cheats.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>> GetInstalledGamesAsync(string? searchString = null,
            List<long>? platformFilters = null,
            List<long>? categoryFilters = null,
            GameSearchSort sort = GameSearchSort.Alphabetical)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();

        var userProfile = await _profileService.LoadAsync();

        var keywords = searchString?.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        var games = GetGames(localDb, false).Where(g => localDb.InstalledGameIds.Contains(g.Id));

        if (keywords is not null && keywords.Any())
        {
            games = games.Where(g => g.Titles is not null &&
                g.Titles.Any(gt => keywords.All(k => gt.Title?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true ||
                                                      gt.AlternativeTitle?.Contains(k, StringComparison.InvariantCultureIgnoreCase) == true))).ToList();
        }

        if (platformFilters is not null && platformFilters.Any())
        {
            games = games.Where(g => platformFilters.All(p => GetVersions(g).Any(v => v.GamePlatformId == p || (p == 14 && v.GamePlatformId == 6 && (g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate is null && g.GamePassEndDate > DateTime.UtcNow || g.GamePassStartDate < DateTime.UtcNow && g.GamePassEndDate is null))))).ToList();
        }

        if (categoryFilters is not null && categoryFilters.Any())
        {
            games = games.Where(g => categoryFilters.All(c => g.CategoryIds is not null && g.CategoryIds.Contains(c))).ToList();
        }

        switch (sort)
        {
            case GameSearchSort.TopGames:
                games = games.OrderByDescending(g => g.IsFeatured)
                                .ThenByDescending(g => g.TopGameUserCount)
                                .ToList();
                break;
            case GameSearchSort.LatestGames:
                games = games.OrderByDescending(g => g.ActiveDate).ToList();
                break;
        }

        var result = games
            .Select(g => new GameExploreSearchResultDto()
            {
                Id = g.Id,
                Name = GetGameName(g, languageId),
                CoverUri = GetGameCoverUri(g, languageId),
                CheatCount = GetCheatCount(g),
                IsFavorite = userProfile.FavoriteGameIds.Contains(g.Id),
                IsInstalled = localDb.InstalledGameIds.Contains(g.Id),
                Updated = g.LastUpdated,
                GameStatus = g.IsRetired ? GameStatus.Retired : GameStatus.Live,
                // Platform IDs only
                PlatformIds = GetVersions(g).Select(v => v.GamePlatformId).Distinct().OrderBy(gp => gp).ToList(),
                GamePassStartDate = g.GamePassStartDate, GamePassEndDate = g.GamePassEndDate
            })
            .Where(g => g.CheatCount > 0)
        .ToList();
        
        // Alphabetise when sorted by name
        
        if (sort == GameSearchSort.Alphabetical)
        {
            result = result.OrderBy(g => g.Name).ToList();
        }

        return result;
    }

    /// <summary>
    /// Returns one of three update feeds chosen by the enum; any other value yields an empty list.
    /// The first two feeds produce one row per version, so a game can appear several times.
    /// </summary>
    public async Task<List<GameExploreSearchResultDto>> GetLatestUpdatesAsync(LatestUpdatesLists latestUpdatesList)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);
        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();

        List<GameExploreSearchResultDto> gameExploreSearchResultDtos = new();

        if (latestUpdatesList == LatestUpdatesLists.Favorites)
        {
            // Every visible version with cheats of an installed or favorite game, newest first and
            // uncapped. Each row pairs the version with its game, found again through GetGames by
            // GameId, and reports that version's cheat count, creation time and platform.
            gameExploreSearchResultDtos = GetGames(localDb, false)
                .SelectMany(GetVersions, (g, v) => new { game = g, tgv = v })
                .Where(tgv => tgv.tgv.NoOfCheats > 0 && (localDb.InstalledGameIds.Contains(tgv.tgv.GameId) || userProfile.FavoriteGameIds.Contains(tgv.tgv.GameId)))
                .Select(tgv => new { tgv = tgv.tgv, game = GetGames(localDb, false).First(g => g.Id == tgv.tgv.GameId) })
                .OrderByDescending(a => a.tgv.TimeCreated)
                .Select(a => new GameExploreSearchResultDto()
                {
                    Id = a.game.Id,
                    Name = GetGameName(a.game, languageId),
                    CoverUri = GetGameCoverUri(a.game, languageId),
                    CheatCount = a.tgv.NoOfCheats,
                    IsFavorite = userProfile.FavoriteGameIds.Contains(a.game.Id),
                    IsInstalled = localDb.InstalledGameIds.Contains(a.game.Id),
                    Updated = a.tgv.TimeCreated,
                    PlatformIds = [a.tgv.GamePlatformId],
                    Version = a.tgv.Version,
                    GamePassStartDate = a.game.GamePassStartDate,
                    GamePassEndDate = a.game.GamePassEndDate
                }).ToList();
        }
        else if (latestUpdatesList == LatestUpdatesLists.NewVersions)
        {
            // Takes the newest LatestGameVersionCount versions with cheats across all games.
            // UpdateStatus is ItemUpdated when the same game has an older version on the same
            // platform. Example: an earlier and a later version on platform 2, both in the feed,
            // give ItemUpdated for the later one and NewItem for the earlier one.
            gameExploreSearchResultDtos = GetGames(localDb, false)
                .SelectMany(GetVersions, (g, v) => new { game = g, tgv = v })
                .Where(tgv => tgv.tgv.NoOfCheats > 0)
                .OrderByDescending(tgv => tgv.tgv.TimeCreated)
                .Take(HomeConstants.LatestGameVersionCount)
                .Where(tgv => tgv.tgv.NoOfCheats > 0)
                .Select(tgv => new { tgv = tgv.tgv, game = GetGames(localDb, false).First(g => g.Id == tgv.tgv.GameId) })
                .OrderByDescending(a => a.tgv.TimeCreated)
                .Select(a => new GameExploreSearchResultDto()
                {
                    Id = a.game.Id,
                    Name = GetGameName(a.game, languageId),
                    CoverUri = GetGameCoverUri(a.game, languageId),
                    CheatCount = a.tgv.NoOfCheats,
                    Updated = a.tgv.TimeCreated,
                    PlatformIds = [a.tgv.GamePlatformId],
                    Version = a.tgv.Version,
                    UpdateStatus = GetVersions(a.game).Any(v => v.GamePlatformId == a.tgv.GamePlatformId && v.TimeCreated < a.tgv.TimeCreated) ? ItemUpdateStatus.ItemUpdated : ItemUpdateStatus.NewItem,
                    GamePassStartDate = a.game.GamePassStartDate,
                    GamePassEndDate = a.game.GamePassEndDate
                })
                .Take(HomeConstants.LatestGameVersionCount)
                .ToList();
        }
        else if (latestUpdatesList == LatestUpdatesLists.NewGames)
        {
            // Games whose ActiveDate is on or after local midnight seven days ago (DateTime.Today,
            // not UtcNow), newest first, one row per game with its newest version's cheat count;
            // games without cheats are dropped.
            gameExploreSearchResultDtos = GetGames(localDb, false)
                .Where(g => g.ActiveDate >= DateTime.Today.AddDays(-7))
                .OrderByDescending(g => g.ActiveDate)
                .Select(g => new GameExploreSearchResultDto()
                {
                    Id = g.Id,
                    Name = GetGameName(g, languageId),
                    CoverUri = GetGameCoverUri(g, languageId),
                    CheatCount = GetCheatCount(g),
                    Updated = g.ActiveDate,
                    PlatformIds = GetVersions(g).Select(v => v.GamePlatformId).Distinct().OrderBy(gp => gp).ToList(),
                    GamePassStartDate = g.GamePassStartDate, GamePassEndDate = g.GamePassEndDate
                })
                .Where(g => g.CheatCount > 0)
                .ToList();
        }
        return gameExploreSearchResultDtos;
    }

    /// <summary>
    /// Top count games for the home page, featured first then by TopGameUserCount, without dropping
    /// games that have no cheats. A count of zero or less returns an empty list.
    /// </summary>
    public async Task<List<GameTileClientDto>> GetHomeGamesAsync(int count)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();

        return GetGames(localDb, false)
                        .OrderByDescending(g => g.IsFeatured)
                        .ThenByDescending(g => g.TopGameUserCount)
                        .Take(count)
                        .Select(g => GetGameTile(localDb, userProfile, g, languageId))
                        .ToList();
    }

    /// <summary>
    /// Returns name and id pairs for games whose free-cheat window is open now: a start that is set
    /// and already passed, and an end that is missing or still ahead.
    /// </summary>
    public async Task<List<(string,long)>> GetFreeCheatsGamesAsync()
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
     
        return GetGames(localDb, false)
            .Where(g => g.FreeCheatsStartDate != null && g.FreeCheatsStartDate <= DateTime.UtcNow && (g.FreeCheatsEndDate is null || g.FreeCheatsEndDate > DateTime.UtcNow)).Select(g => (name: GetGameName(g, languageId), gameId: g.Id)).ToList();
    }

    /// <summary>
    /// Counts visible games and sums each game's newest-version cheat count, rounding both to the
    /// nearest hundred for display.
    /// </summary>
    public async Task<(double GamesCount, double CheatsCount)> GetGamesAndCheatsCountAsync()
    {
        var localDb = await _dataService.LoadAsync();
        var gameTiles = GetGames(localDb, false)
                            .Select(g => new GameTileClientDto()
                            {
                                Id = g.Id,
                                CheatCount = GetCheatCount(g),
                                GamePassStartDate = g.GamePassStartDate,
                                GamePassEndDate = g.GamePassEndDate,
                                LastUpdated = g.LastUpdated
                            })
                            .ToList();

        var gamesCount = gameTiles is not null ? gameTiles.Count : 0;
        var cheatsCount = gameTiles is not null ? gameTiles.Sum(g => g.CheatCount) : 0;

        // Math.Round rounds midpoints to even: 1234 games give 12.34, then 12, then 1200; 1250
        // gives 12.5, then 12, then 1200; 1350 gives 13.5, then 14, then 1400.
        return (Math.Round((double)gamesCount / 100) * 100, Math.Round((double)cheatsCount / 100) * 100);
    }

    /// <summary>
    /// Sums NoOfFreeCheats from each visible game's newest version; games with no versions add the
    /// default of zero. The total is rounded to the nearest hundred as in
    /// GetGamesAndCheatsCountAsync.
    /// </summary>
    public async Task<double> GetFreeCheatsCountAsync()
    {
        var localDb = await _dataService.LoadAsync();
     
        var cheatsCount = GetGames(localDb, false)
                            .Select(g => GetVersions(g)
                                            .OrderByDescending(tgv => tgv.TimeCreated)
                                            .Select(tgv => tgv.NoOfFreeCheats)
                                            .FirstOrDefault())
                            .ToList()
                            .Sum();

        return Math.Round((double)cheatsCount / 100) * 100;
    }

    /// <summary>
    /// Tiles for games in the profile's LastPlayedGames, ordered descending by the value stored for
    /// each id. Ids that are no longer visible are skipped.
    /// </summary>
    public async Task<List<GameTileClientDto>> GetLastPlayedGamesAsync()
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();

        // An empty history returns at once without scanning the catalogue.
        if (userProfile.LastPlayedGames.Count == 0)
        {
            return [];
        }

        var latestGameIds = userProfile.LastPlayedGames.Keys;

        return GetGames(localDb, false)
                .Where(g => latestGameIds.Contains(g.Id))
                .OrderByDescending(g => userProfile.LastPlayedGames[g.Id])
                .Select(g => GetGameTile(localDb, userProfile, g, languageId))
        .ToList();
    }

    /// <summary>
    /// Favorite tiles with at least one cheat, sorted by name in the current culture ignoring case;
    /// count caps the result and null returns them all.
    /// </summary>
    public async Task<List<GameTileClientDto>> GetFavoriteGameTilesAsync(int? count = null)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();

        var favorites = GetGames(localDb, false)
            .Where(g => userProfile.FavoriteGameIds.Contains(g.Id))
            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
            .Where(g => g.CheatCount > 0)
            .OrderBy(g => g.Name, StringComparer.CurrentCultureIgnoreCase);

        return count is not null ? favorites.Take((int)count).ToList() : favorites.ToList();
    }

    /// <summary>
    /// Tiles for installed games, newest ActiveDate first, with no cheat filter.
    /// </summary>
    public async Task<List<GameTileClientDto>> GetInstalledGamesAsync()
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();
        var installedGameIds = localDb.InstalledGameIds;

        return GetGames(localDb, false)
            .Where(g => installedGameIds.Contains(g.Id))
            .OrderByDescending(g => g.ActiveDate)
            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
            .ToList();
    }

    /// <summary>
    /// Counts games in the free-cheat category straight from Data.Games, so unlike GetGames it
    /// leaves out prerelease games for team users and keeps the YourGameId entry. Returns 0 when
    /// the data or game list is missing.
    /// </summary>
    public async Task<int> GetFreeGamesCountAsnyc()
    {
        var localDb = await _dataService.LoadAsync();

        if (localDb.Data?.Games == null)
        {
            return 0;
        }

        return localDb.Data.Games
            .Where(g => g.CategoryIds != null && g.CategoryIds.Contains(GameExploreConstants.FreeCheats))
            .Count();
    }

    public async Task<List<GameTileClientDto>> GetRandomOrderFreeGamesAsync(int? numOfGamesToReturn = null)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        var localDb = await _dataService.LoadAsync();
        var userProfile = await _profileService.LoadAsync();
        // OrderBy evaluates its key once per element, so each game gets one random number and the
        // sort yields a shuffle; a new Random on each call orders each call independently.
        var rng = new Random();

        if (numOfGamesToReturn.HasValue)
        {
            // With a value, the shuffled tiles are cut to numOfGamesToReturn; without one, every
            // free-cheat game is returned.
            return
                GetGames(localDb, false)
                .Where(g => g.CategoryIds != null && g.CategoryIds.Contains(GameExploreConstants.FreeCheats))
                .OrderBy(g => rng.Next())
                .Select(g => GetGameTile(localDb, userProfile, g, languageId))
                .Take(numOfGamesToReturn.Value)
                .ToList();
        }

        return
            GetGames(localDb, false)
            .Where(g => g.CategoryIds != null && g.CategoryIds.Contains(GameExploreConstants.FreeCheats))
            .OrderBy(g => rng.Next())
            .Select(g => GetGameTile(localDb, userProfile, g, languageId))
            .ToList();
    }

    /// <summary>
    /// Builds the entries for title search: visible games with cheats, their display title and
    /// cover, every Title and AlternativeTitle in one list for matching, popularity, and a status
    /// text localized from the GameStatus name.
    /// </summary>
    public async Task<List<GameSearchEntry>> GetGamesForSearchAsync(IStringLocalizer localizer)
    {
        var uiCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var languageId = ClientHelpers.MapLanguageCode(uiCulture);

        // AllTitles is null when a game has no Titles, because the null-conditional chain
        // short-circuits the whole expression; otherwise titles come first, then alternative
        // titles.
        var localDb = await _dataService.LoadAsync();

        // Apply simple filter: has cheats? Games method already checks user role to determine if prerelease games should be returned
        var gamesList = GetGames(localDb, false)
                        .Where(g => GetCheatCount(g) > 0)
                        .Select(g => new GameSearchEntry()
                        {
                            Id = g.Id,
                            Title = GetGameName(g, languageId),
                            AllTitles = g.Titles?.Where(gt => gt.Title is not null).Select(gt => gt.Title!)
                                .Concat(g.Titles?.Where(gt => gt.AlternativeTitle is not null).Select(gt => gt.AlternativeTitle!) ?? [])
                                .ToList(),
                            TopGameUserCount = g.TopGameUserCount,
                            CoverImageUrl = GetGameCoverUri(g, languageId),
                            GameStatus = g.IsRetired ? GameStatus.Retired : GameStatus.Live,
                            StatusText = g.IsRetired ? localizer[EnumExtensions.GetFullName(GameStatus.Retired)] : localizer[EnumExtensions.GetFullName(GameStatus.Live)]
                        }).ToList();

        return gamesList;
    }

    // ── Private helpers ────────────────────────────────────────────────────

    /// <summary>
    /// Map GameSyncDto to GameClientDto for home page tiles
    /// </summary>
    private static GameTileClientDto GetGameTile(LocalDb localDb, UserProfile userProfile, GameSyncDto g, long languageId)
    {
        // Shared by the overview, home and list methods so every tile resolves name, cover, cheat
        // count and flags the same way.
        GameTileClientDto gameTile = new()
        {
            Id = g.Id,
            Name = GetGameName(g, languageId),
            CoverUri = GetGameCoverUri(g, languageId),
            CheatCount = GetCheatCount(g),
            IsFavorite = userProfile.FavoriteGameIds.Contains(g.Id),
            IsInstalled = localDb.InstalledGameIds.Contains(g.Id),
            GamePassStartDate = g.GamePassStartDate,
            GamePassEndDate = g.GamePassEndDate,
            LastUpdated = g.LastUpdated,
            IsRetired = g.IsRetired
        };
        return gameTile;
    }

    /// <summary>
    /// Uses the title for the given language, falling back to language id 1 when there is no entry
    /// or its Title is null. A null Titles gives null; when Titles is set, a language 1 entry is
    /// expected, since First throws without one.
    /// </summary>
    private static string? GetGameName(GameSyncDto g, long languageId)
    {
        return g.Titles?.Where(gt => gt.LanguageId == languageId).Select(gt => gt.Title).FirstOrDefault()
                       ?? g.Titles?.Where(gt => gt.LanguageId == 1).Select(gt => gt.Title).First();
    }

    /// <summary>
    /// Same lookup as GetGameName, applied to CoverUri, with the same language id 1 fallback and
    /// the same expectation from First.
    /// </summary>
    private static string? GetGameCoverUri(GameSyncDto g, long languageId)
    {
        return g.Titles?.Where(gt => gt.LanguageId == languageId).Select(gt => gt.CoverUri).FirstOrDefault()
                       ?? g.Titles?.Where(gt => gt.LanguageId == 1).Select(gt => gt.CoverUri).First();
    }

    /// <summary>
    /// The newest version by TimeCreated decides the count; a game without visible versions gets 0.
    /// For team users prerelease versions join the list and can supply the newest count.
    /// </summary>
    private static int GetCheatCount(GameSyncDto g)
    {
        // Get the latest TGV's cheat count
        return GetVersions(g)
                    .OrderByDescending(tgv => tgv.TimeCreated)
                    .Select(tgv => tgv.NoOfCheats)
                    .FirstOrDefault();
    }

    /// <summary>
    /// Get monetization affiliate link URL from game, with fallback based on user language
    /// </summary>
    private static string? GetAffiliateLinkUrl(GameSyncDto game, long languageId)
    {
        // No links means no affiliate URL.
        if (game.AffiliateLinks is null || game.AffiliateLinks.Count == 0)
            return null;

        // Get the URL from the first link that has one
        var baseUrl = game.AffiliateLinks
            .Select(link => link.Url)
            .FirstOrDefault(url => !string.IsNullOrWhiteSpace(url));

        // A translated URL alone is not enough: without a non-blank base URL the result is null.
        if (string.IsNullOrWhiteSpace(baseUrl))
            return null;

        // Try to find translated URL for user's language
        var translatedUrl = game.AffiliateLinks
            .SelectMany(link => link.Translations ?? new List<GameAffiliateLinkTranslationSyncDto>())
            .Where(t => t.LanguageId == languageId)
            .Select(t => t.Url)
            .FirstOrDefault(url => !string.IsNullOrWhiteSpace(url));

        // The translation can come from any link, not only the one that supplied baseUrl; the
        // first non-blank match for the language wins.
        return translatedUrl ?? baseUrl;
    }

    /// <summary>
    /// Get monetization affiliate button text from game, with fallback to the link's default button text
    /// </summary>
    private static string? GetAffiliateButtonText(GameSyncDto game, long languageId)
    {
        // Try to find button text for user's language
        var translatedText = game.AffiliateLinks?
            .SelectMany(link => link.Translations ?? new List<GameAffiliateLinkTranslationSyncDto>())
            .Where(t => t.LanguageId == languageId)
            .Select(t => t.ButtonText)
            .FirstOrDefault(text => !string.IsNullOrWhiteSpace(text));

        // Translated text from any link's translations wins when it is non-blank.
        if (!string.IsNullOrWhiteSpace(translatedText))
            return translatedText;

        // Fallback to the link's default button text
        var fallbackText = game.AffiliateLinks?
            .Select(link => link.ButtonText)
            .FirstOrDefault(text => !string.IsNullOrWhiteSpace(text));

        // Otherwise the first non-blank ButtonText across the links, or null when AffiliateLinks
        // is null or has none.
        return fallbackText;
    }

    /// <summary>
    /// Returns a new list of the games visible to the current user, so RemoveAll and callers can
    /// change it without touching the synced data. includeYourGame keeps the
    /// GameExploreConstants.YourGameId entry; only the single-game lookups pass true.
    /// </summary>
    private static List<GameSyncDto> GetGames(LocalDb localDb, bool includeYourGame = false)
    {
        List<GameSyncDto> result;
        // The role is read through a static call on each use, so a change of user takes effect on
        // the next query.
        if (CytavanClientAuthenticationStateProvider.IsTeamUser() == false)
        {
            // Standard user, do not include prerelease games
            result = localDb.Data?.Games?.ToList();
        }
        else
        {
            // Cytavan team, include prerelease games
            result = localDb.Data?.Games?.Concat(localDb.Data.PrereleaseGames ?? []).ToList();
        }

        // Missing Data or Games yields an empty list; for team users a null Games also drops
        // PrereleaseGames, because the Concat sits behind the null-conditional.
        result ??= [];

        if (!includeYourGame)
        {
            result.RemoveAll(g => g.Id == GameExploreConstants.YourGameId);
        }

        return result;
    }

    /// <summary>
    /// Get all TGVs for game, depending on role and if it's live or not. Always returns list (never null).
    /// </summary>
    private static List<TgvSyncDto> GetVersions(GameSyncDto g)
    {
        List<TgvSyncDto>? result;
        // Same role split as GetGames: team users see Versions followed by PrereleaseVersions,
        // others only Versions.
        if (CytavanClientAuthenticationStateProvider.IsTeamUser() == false)
        {
            // Standard user, do not include prelease TGVs
            result = g.Versions?.ToList();
        }
        else
        {
            // Cytavan team, include prerelease TGVs
            result = g.Versions?.Concat(g.PrereleaseVersions ?? []).ToList();
        }

        // A null Versions becomes an empty list, so callers use Any, OrderBy and FirstOrDefault
        // without null checks; for team users a null Versions also drops PrereleaseVersions.
        result ??= [];
        return result;
    }
}
