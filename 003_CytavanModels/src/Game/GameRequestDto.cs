/*
 * A game request exchanged as JSON, carrying state, an optional reason, vote totals and the user's
 * reaction. Category and PlayerCount are JSON-ignored and are only set in code.
 */
using System;
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;
using Cytavan.Models.User;

namespace Cytavan.Models.Game;

public class GameRequestDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("game_title")]
    public string GameTitle { get; set; }

    [JsonPropertyName("is_active")]
    public bool IsActive { get; set; }

    /// <summary>
    /// A byte, so the weight ranges from 0 to 255.
    /// </summary>
    [JsonPropertyName("weight")]
    public byte Weight { get; set; }

    [JsonPropertyName("request_state")]
    public GameRequestStates RequestState { get; set; }

    [JsonPropertyName("request_reason")]
    public GameRequestReasons? RequestReason { get; set; }

    [JsonPropertyName("cover_uri")]
    public string CoverUri { get; set; }

    [JsonPropertyName("votes_count")]
    public int VotesCount { get; set; }

    /// <summary>
    /// Nullable, so it stays null when the JSON omits it or sends null.
    /// </summary>
    [JsonPropertyName("voting_start_date")]
    public DateTime? VotingStartDate { get; set; }

    [JsonPropertyName("user_reaction")]
    public UserGameRequestReactionDto UserReaction { get; set; }

    [JsonPropertyName("last_vote_date")]
    public DateTime? LastVoteDate { get; set; }

    /// <summary>
    /// Unlike the nullable dates above, this one defaults to DateTime.MinValue when missing.
    /// </summary>
    [JsonPropertyName("change_date")]
    public DateTime ChangeDate { get; set; }

    [JsonIgnore]
    public GameRequestCategories? Category { get; set; }

    [JsonIgnore]
    public int PlayerCount { get; set; }
}
