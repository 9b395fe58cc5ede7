using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.AccessControl;
using System.Threading.Tasks;
using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Achievements;

namespace Cytavan.Client.Services
{
    public class AchievementService : IAchievementService
    {
        readonly CytavanApiUserClient _apiClient;
        readonly HttpClient _httpClient;
        readonly CytavanClientAuthenticationStateProvider _authenticationStateProvider;

        public AchievementService(CytavanClientAuthenticationStateProvider authenticationStateProvider)
        {
            _authenticationStateProvider = authenticationStateProvider;
            _httpClient = ClientHelpers.GetPooledHttpClient();
            _apiClient = new(GlobalConfigs.BaseApiUri, _httpClient, _authenticationStateProvider);
        }

        public async Task<List<AchievementDto>> GetAchievementOverviewAsync()
        {
            var result = await _apiClient.ListAchievementsAsync();
            // ToList hands the caller its own list, apart from the response.
            return result.Result.ToList();
        }

        public async Task UserAchievementsMarkAsNotified()
        {
            // simple list to detect which achievements to go back to database to mark as notified
            List<long> ids = [];

            // mark all user's achievements that havent been notified to the client yet
            foreach (var ua in CytavanClientAuthenticationStateProvider.CurrentUser?.UnlockedAchievements?.Where(a => !a.HasBeenNotified) ?? Array.Empty<AchievementDto>())
            {
                // Ids are gathered in the same pass that sets the flag, so the server hears of
                // exactly the entries changed here.
                ids.Add(ua.Id);
                // The flag is set on the cached user's own entries, so the UpdateCurrentUser call
                // below saves the change.
                ua.HasBeenNotified = true;
            }

            // With no signed-in user, no unlocked list or nothing new, neither the server call nor
            // the save happens.
            if (ids.Count > 0)
            {
                // mark all achievements that havent been notified to the user yet
                await _apiClient.AchievementUserHasBeenNotifiedAsync(ids);

                // update the user / save the changes to the authentication state
                await _authenticationStateProvider.UpdateCurrentUser(CytavanClientAuthenticationStateProvider.CurrentUser);
            }
        }

        public async Task ToggleAchievementSelected(long achievementId)
        {
            await _apiClient.SelectAchievementAsync(achievementId);
        }
    }
}
