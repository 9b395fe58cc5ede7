/*
 * Declares per-game platform request votes: read them, vote, or remove a vote; each call returns
 * the game's vote list.
 */
using Cytavan.Models.Game;

namespace Cytavan.Client.Services.Interfaces;

public interface IGamePlatformRequestService
{
    Task<List<GamePlatformRequestVoteInfoDto>> GetGamePlatformRequestVoteInfo(long gameId);
    Task<List<GamePlatformRequestVoteInfoDto>> VoteOnGamePlatformRequestAsync(long gameId, long platformId);
    /// <summary>
    /// Removal takes the platform request's id, whereas voting takes the platform id.
    /// </summary>
    Task<List<GamePlatformRequestVoteInfoDto>> RemoveVoteOnGamePlatformRequestAsync(long gameId, long gamePlatformRequestId);
}
