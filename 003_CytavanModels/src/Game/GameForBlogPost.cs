/*
 * A game summary for blog posts, serialized to JSON under names identical to the C# property
 * names.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameForBlogPost
{
    [JsonPropertyName("GameId")]
    public long GameId { get; set; }

    [JsonPropertyName("Name")]
    public string Name { get; set; }

    /// <summary>
    /// Excluded from JSON in both directions, so only in-process code can set or read it.
    /// </summary>
    [JsonIgnore]
    public string EnglishGameName { get; set; }

    [JsonPropertyName("Developers")]
    public List<string> Developers { get; set; }

    [JsonPropertyName("NumOfCheats")]
    public int NumOfCheats { get; set; }

    [JsonPropertyName("Publishers")]
    public List<string> Publishers { get; set; }

    /// <summary>
    /// An Int16 holds values up to 32767, which covers any calendar year.
    /// </summary>
    [JsonPropertyName("ReleaseYear")]
    public Int16 ReleaseYear { get; set; }

    /// <summary>
    /// A non-nullable DateTime, so it falls back to DateTime.MinValue when the JSON leaves it out.
    /// </summary>
    [JsonPropertyName("LastUpdate")]
    public DateTime LastUpdate { get; set; }

    [JsonPropertyName("LatestVersion")]
    public string LatestVersion { get; set; }

    [JsonPropertyName("GameTags")]
    public List<string> GameTags { get; set; }

    [JsonPropertyName("GamePlatforms")]
    public List<string> GamePlatforms { get; set; }

    [JsonPropertyName("Url")]
    public string Url { get; set; }
}
