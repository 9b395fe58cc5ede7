/*
 * The vote status of one game platform request: its vote count and state, an optional decline
 * reason, and whether the user may add or remove a vote.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Game;

public class GamePlatformRequestVoteInfoDto
{
    [JsonPropertyName("game_platform_request_id")]
    public long GamePlatformRequestId { get; set; }

    [JsonPropertyName("platform_id")]
    public long PlatformId { get; set; }

    [JsonPropertyName("vote_count")]
    public int VoteCount { get; set; }

    [JsonPropertyName("request_state")]
    public GamePlatformRequestStates RequestState { get; set; }

    /// <summary>
    /// Nullable, so the JSON may carry null here when no decline reason is set.
    /// </summary>
    [JsonPropertyName("request_decline_reason")]
    public GamePlatformRequestDeclineReasons? RequestDeclineReason { get; set; }

    /// <summary>
    /// UserCanVote and UserCanRemoveVote are independent booleans, and nothing here stops both from
    /// being true.
    /// </summary>
    [JsonPropertyName("user_can_vote")]
    public bool UserCanVote { get; set; }

    [JsonPropertyName("user_can_remove_vote")]
    public bool UserCanRemoveVote { get; set; }
}
