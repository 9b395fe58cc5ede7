/*
 * Vote tally for a game request; VoteStartDate is nullable and stays null when no start date is
 * sent.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.User;

public class UserGameRequestReactionDto
{
    [JsonPropertyName("vote_start_date")]
    public DateTime? VoteStartDate { get; set; }

    [JsonPropertyName("votes_count")]
    public int VotesCount { get; set; }
}
