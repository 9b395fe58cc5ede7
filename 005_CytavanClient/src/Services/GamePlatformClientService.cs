/*
 * Serves platform data from the locally synced database and passes platform-request votes on to
 * the API. GetAsync reads only SyncDataService's local database. The two vote methods forward to a
 * CytavanApiGamePlatformRequestClient built once in the constructor from GlobalConfigs.BaseApiUri,
 * the shared HttpClient and the auth provider.
 */
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Game;

namespace Cytavan.Client.Services
{
	public class GamePlatformClientService : IGamePlatformClientService
	{
		private readonly SyncDataService _dataService;
		private readonly HttpClient _httpClient;
		private readonly CytavanApiGamePlatformRequestClient _apiClient;

		public GamePlatformClientService(SyncDataService syncDataService, CytavanClientAuthenticationStateProvider authProvider)
		{
			_dataService = syncDataService;
			_httpClient = ClientHelpers.GetPooledHttpClient();
			_apiClient = new CytavanApiGamePlatformRequestClient(GlobalConfigs.BaseApiUri, _httpClient, authProvider);
		}

		public async Task<IEnumerable<GamePlatformDto>> GetAsync()
		{
			// Load the local database
			LocalDb localDb = await _dataService.LoadAsync(true);

			// A null Data or a null GamePlatforms list both give an empty sequence, never null.
			if (localDb.Data?.GamePlatforms == null)
			{
				// No game platforms found
				return [];
			}

			 // Select is deferred, so the mapping runs each time the caller enumerates the result,
			 // reading the loaded list at that moment.
			 return localDb.Data.GamePlatforms.Select(gp => new GamePlatformDto
			{
				Id = gp.Id,
				Name = gp.Name,
				IconUri = gp.IconUri
			});
		}

		/// <summary>
		/// Votes on a Game Platform Request.
		/// </summary>
		/// <param name="gamePlatformRequestVoteDto">GamePlatformRequestVoteDto</param>
		public async Task VoteOnGamePlatformRequestAsync(GamePlatformRequestVoteDto gamePlatformRequestVoteDto)
		{
			// Nothing is cached or written to the local database here; the call is awaited and
			// whatever it returns is ignored.
			await _apiClient.VoteOnGamePlatformRequestAsync(gamePlatformRequestVoteDto);
		}		

		/// <summary>
		/// Removes the current user's vote on a Game Platform Request.
		/// </summary>
		public async Task RemoveVoteOnGamePlatformRequestAsync(long gamePlatformRequestId)
		{
			await _apiClient.RemoveVoteOnGamePlatformRequestAsync(gamePlatformRequestId);
		}
	}
}
