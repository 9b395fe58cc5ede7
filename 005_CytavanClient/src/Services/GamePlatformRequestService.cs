using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Game;

namespace Cytavan.Client.Services;

/// <summary>
/// Service for handling actions related to GamePlatformRequests.
/// </summary>
public class GamePlatformRequestService : IGamePlatformRequestService
{
	private readonly CytavanClientAuthenticationStateProvider _authProvider;
	private readonly HttpClient _httpClient;
	private readonly CytavanApiGamePlatformRequestClient _apiClient;
	private readonly ILogger<CytavanApiGamePlatformRequestClient> _logger;
	/// <summary>
	/// 0 marks an empty cache. It starts at 0 and is reset to 0 after any failure.
	/// </summary>
	private long _cachedGameId;
	/// <summary>
	/// One permit lets fetch, vote and vote removal run one at a time, so they never write the
	/// cache concurrently.
	/// </summary>
	private readonly SemaphoreSlim _cachedVoteInfoFetchingTaskLock;
	private List<GamePlatformRequestVoteInfoDto> _cachedVoteInfo = [];

	/// <summary>
	/// Ctor.
	/// </summary>
	public GamePlatformRequestService(CytavanClientAuthenticationStateProvider authProvider, ILogger<CytavanApiGamePlatformRequestClient> logger)
	{
		_authProvider = authProvider;
		_httpClient = ClientHelpers.GetPooledHttpClient();
		_apiClient = new CytavanApiGamePlatformRequestClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
		_logger = logger;
		_cachedVoteInfoFetchingTaskLock = new(1, 1);
	}

	/// <summary>
	/// Gets the platform request vote id - GamePlatformRequest.Id - from the server if any exist for the given game.
	/// </summary>
	/// <param name="gameId">Game ID to search for.</param>
	public async Task<List<GamePlatformRequestVoteInfoDto>> GetGamePlatformRequestVoteInfo(long gameId)
	{
		// This check runs before taking the lock. A game that is already cached is answered at
		// once, even while a fetch or vote is in progress.
		if (_cachedGameId == gameId)
		{
			// The game platform request for the given gameId is already cached
			return _cachedVoteInfo;
		}

		await _cachedVoteInfoFetchingTaskLock.WaitAsync();
		try
		{
			var fetchedInfo = await _apiClient.FetchGamePlatformRequestAsync(gameId);

			// Callers receive the cached list instance itself, not a copy of it.
			_cachedVoteInfo = [.. fetchedInfo.Result];
			_cachedGameId = gameId;
			return _cachedVoteInfo;
		}
		catch (Exception e)
		{
			_logger.LogError(e, "Error fetching game platform request for gameId: {GameId}", gameId);
			// The cache is cleared and the empty list is returned instead of throwing. The next
			// call for any game fetches again.
			_cachedGameId = 0;
			_cachedVoteInfo = [];
		}
		finally
		{
			_cachedVoteInfoFetchingTaskLock.Release();
		}
		// This is reached only after a failure and returns the cleared empty list.
		return _cachedVoteInfo;
	}

	/// <summary>
	/// Votes for a game platform request on the server.
	/// </summary>
	/// <param name="gameId">Game ID of the game to vote on.</param>
	/// <param name="platformId">Platform ID of the request platform requested for the game.</param>
	public async Task<List<GamePlatformRequestVoteInfoDto>> VoteOnGamePlatformRequestAsync(long gameId, long platformId)
	{
		await _cachedVoteInfoFetchingTaskLock.WaitAsync();
		try
		{
			var fetchedInfo = await _apiClient.VoteOnGamePlatformRequestAsync(new GamePlatformRequestVoteDto { GameId = gameId, PlatformId = platformId });

			_cachedVoteInfo = [.. fetchedInfo.Result];
			// The vote response carries the game's updated request list. It replaces the cache, so
			// the next lookup for this game needs no server call.
			_cachedGameId = gameId;
			return _cachedVoteInfo;
		}
		catch (Exception e)
		{
			_logger.LogError(e, "Error voting on game platform request for gameId: {GameId}, platformId: {PlatformId}", gameId, platformId);
			_cachedGameId = 0;
			_cachedVoteInfo = [];
		}
		finally
		{
			_cachedVoteInfoFetchingTaskLock.Release();
		}
		return _cachedVoteInfo;
	}

	/// <summary>
	/// Removes the current user's vote on the game platform request from the server.
	/// </summary>
	/// <param name="gameId">Game ID of the game to remove the vote on.</param>
	/// <param name="gamePlatformRequestId">ID of the game platform request to remove the current user's vote on.</param>
	public async Task<List<GamePlatformRequestVoteInfoDto>> RemoveVoteOnGamePlatformRequestAsync(long gameId, long gamePlatformRequestId)
	{
		await _cachedVoteInfoFetchingTaskLock.WaitAsync();
		try
		{
			var fetchedInfo = await _apiClient.RemoveVoteOnGamePlatformRequestAsync(gamePlatformRequestId);
			_cachedVoteInfo = [.. fetchedInfo.Result];
			// Removal is sent by request id only. The caller's gameId is what files the response
			// under the right game.
			_cachedGameId = gameId;
			return _cachedVoteInfo;
		}
		catch (Exception e)
		{
			_logger.LogError(e, "Error removing vote on game platform request for gamePlatformRequestId: {gamePlatformRequestId}", gamePlatformRequestId);
			_cachedGameId = 0;
			_cachedVoteInfo = [];
		}
		finally
		{
			_cachedVoteInfoFetchingTaskLock.Release();
		}
		return _cachedVoteInfo;
	}
}
