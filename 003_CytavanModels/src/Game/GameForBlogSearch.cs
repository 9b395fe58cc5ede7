/*
 * A game result for blog search that maps snake_case JSON names onto differently named properties,
 * for example title to Name and cover_obj to GameCoverUrl.
 */
using System;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameForBlogSearch
{
    [JsonPropertyName("game_id")]
    public long GameId { get; set; }

    [JsonPropertyName("title")]
    public string Name { get; set; }

    [JsonPropertyName("cover_obj")]
    public string GameCoverUrl { get; set; }

    [JsonPropertyName("release_date")]
    public DateTime ReleaseDate { get; set; }

    /// <summary>
    /// A value type, so it stays 0 when the JSON has no code_count.
    /// </summary>
    [JsonPropertyName("code_count")]
    public long CodeCount { get; set; }

    [JsonPropertyName("details_url")]
    public string GameDetailsUrl { get; set; }
}
