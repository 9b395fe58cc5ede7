/*
 * A vote on a game request, identified by request id, with a flag marking it as a double vote.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameRequestVoteDto
{
    [JsonPropertyName("game_request_id")]
    public long GameRequestId { get; set; }

    [JsonPropertyName("is_double_vote")]
    public bool IsDoubleVote { get; set; }
}
