#pragma warning disable CA1861 // Prefer 'static readonly' fields over constant array arguments if the called method is called repeatedly and is not a 'params' method

using System.Diagnostics;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Services.Crawlers;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Crawlers;
using Cytavan.Models;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Services;

/// <summary>
/// Game Crawler, which is responsible for crawling installed games for a user.
/// </summary>
internal class GameCrawler
{
	private readonly List<IPlatformCrawler> _crawlers;
	private readonly SyncDataService _dataService;
	private readonly ILogger<GameCrawler>? _logger;

	/// <summary>
	/// Game Crawler, which is responsible for crawling installed games for a user.
	/// </summary>
	public GameCrawler(SyncDataService dataService, ILogger<GameCrawler>? logger = null)
	{
		_crawlers =
		[
			new SteamCrawler(),
			new EpicGamesCrawler(),
			new UbisoftCrawler(),
			new OriginCrawler(),
			new GogCrawler(),
			new AmazonCrawler(),
			new MicrosoftStoreCrawler()
		];
		_dataService = dataService;
		_logger = logger;
	}

	/// <summary>
	/// Execute the crawler.
	/// </summary>
	public async Task<GameCrawlResultDto> ExecuteAsync()
	{
		_logger?.LogInformation("Starting game crawl...");

		var sw = new Stopwatch();
		sw.Start();

		// Every crawler is started before any is awaited, so all launchers are scanned
		// concurrently. A single failing crawler faults the combined task, and no results from the
		// other crawlers are used.
		var crawlerTask = _crawlers.Select(c => c.ExecuteAsync()).ToList();

		var crawlerTask1 = Task.WhenAll(crawlerTask);
		try
		{
			var allResults = await crawlerTask1;
			var crawledGames = allResults
				.SelectMany(x => x)
				.Distinct()
				.ToHashSet();
			sw.Stop();
			_logger?.LogInformation("Game crawl finished in {Time}ms and found {Count} results.", sw.ElapsedMilliseconds, crawledGames.Count);

			var localDb = await _dataService.LoadAsync(true);
			// Returning here also skips the save, so the stored installed games stay as they were.
			if (localDb.Data == null)
			{
				// No game data in local database, so nothing to do
				return new();
			}

			foreach (var crawledGame in crawledGames.Distinct())
			{
				_logger?.LogInformation("AppId found: {appId} for game platform: {GamePlatform}", crawledGame.appId, crawledGame.GamePlatform);
			}

			// Get all TGVs for the games found on the platform
			var validVersions = GetGames(localDb)
				.SelectMany(GetVersions)
				.Where(tgv => !string.IsNullOrEmpty(tgv.AppId) &&
							  crawledGames.Where(cg => tgv.GamePlatformId == (long)cg.GamePlatform).Any(cg =>
								  tgv.GamePlatformId is 8 or 9 or 6 ? tgv.AppId!.Contains(cg.appId, StringComparison.OrdinalIgnoreCase) : cg.appId == tgv.AppId)
				)
				.ToList();

			// Set LastSelectedPlatformIdForGame in the localDb so that, if there isn't one already, when the user goes to
			// the games grid or actions, we can proceed as if the platform was explicitly selected instead of needing selection
			foreach (var v in validVersions)
			{
				// A platform is only filled in when the game has none, so an earlier choice is
				// kept. When a game matches on several platforms, the first matched version wins.
				if (!localDb.LastSelectedPlatformIdForGame.ContainsKey(v.GameId))
				{
					localDb.LastSelectedPlatformIdForGame[v.GameId] = v.GamePlatformId;
				}
			}

			// Update InstalledGameIds in the localDb
			var foundGameIds = validVersions.Select(tgv => tgv.GameId).Distinct().ToHashSet();
			var foundPlatformIds = validVersions.Select(tgv => tgv.GamePlatformId).Distinct().ToHashSet();

			// This replaces the stored set rather than merging into it, so games that are no
			// longer found on any launcher stop counting as installed.
			localDb.InstalledGameIds = foundGameIds;

			// Save the localDb with the updated data
			await _dataService.SaveAsync(localDb);

			// Only platforms present in the synced catalogue get a name. Ids without a matching
			// entry are left out.
			return new()
			{
				FoundGameIds = [.. foundGameIds],
				FoundPlatformNames = localDb.Data.GamePlatforms.Where(gp => foundPlatformIds.Contains(gp.Id)).Select(gp => gp.Name).ToList()
			};
		}
		catch (Exception ex)
		{
			// Awaiting WhenAll rethrows only the first crawler failure, but the task's
			// AggregateException holds all of them, so every failure is logged. Failures after the
			// crawl leave this null and take the other branch.
			if (crawlerTask1.Exception is { } ege)
			{
				var errorMessage = $"{ege.InnerExceptions.Count} exception(s) occured:\n\n";

				errorMessage += string.Join("", ege.InnerExceptions.Select(e => ExceptionHelpers.GetExceptionMessage(e, "GameCrawler:Execute")));

				_logger?.LogError("{ErrorMessage}", errorMessage);
			}
			else
			{
				_logger?.LogError(ExceptionHelpers.GetExceptionMessage(ex, "GameCrawler:Execute"));
			}

			// Any failure yields the same empty result as finding nothing, so callers cannot tell
			// the two apart.
			return new();
		}
	}

	private static List<GameSyncDto> GetGames(LocalDb localDb)
	{
		// Team users also get prerelease games. A missing Data or Games gives an empty list.
		var games = (!CytavanClientAuthenticationStateProvider.IsTeamUser() ?
				localDb.Data?.Games?.ToList() :
				localDb.Data?.Games?.Concat(localDb.Data.PrereleaseGames ?? [] /* Add Team user Prereleases if team user */)
					.ToList()) ??
				[];

		// Remove "Your Game" (ID: -1) from the games list
		games.RemoveAll(g => g.Id == GameExploreConstants.YourGameId);

		return games;
	}

	private static List<TgvSyncDto> GetVersions(GameSyncDto g)
	{
		// Team users also get prerelease versions. Missing Versions gives an empty list.
		var versions = (!CytavanClientAuthenticationStateProvider.IsTeamUser() ?
				g.Versions?.ToList() :
				g.Versions?.Concat(g.PrereleaseVersions ?? [] /* Add Team user Prereleases if team user */)
					.ToList()) ??
			[];

		return versions;
	}
}
