using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Game;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>Game requests from the API or the synced local data, and the votes on them.</summary>
public interface IGameRequestClientService
{
    Task<IEnumerable<GameRequestDto>> GetFromApiAsync();
    Task<GameRequestDto?> GetFromApiByIdAsync(long requestId);
    Task<IEnumerable<GameRequestDto>> GetFromLocalDbAsync(FilterGameRequestModel filterModel);
    Task RemoveVoteOnGameRequestAsync(long gameRequestId);
    Task VoteOnGameRequestAsync(GameRequestVoteDto gameRequestVoteDto);
    Task UpdateSyncGameRequestsAsync(IEnumerable<GameRequestDto> requests);
    Task<List<GameSearchEntry>> GetGameRequestsForSearchAsync(IStringLocalizer localizer);
}
