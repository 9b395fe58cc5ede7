/*
 * Per-game usage record nesting two CheatStatUploadDto lists, serializable as MessagePack by
 * numeric key or as JSON by either library with matching names.
 */
using MessagePack;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Statistics;

[MessagePackObject]
public class GameStatUploadDto
{
    /// <summary>
    /// MessagePack integer keys fix each member's position in the packed form, so existing numbers
    /// must not be renumbered or reused.
    /// </summary>
    [Key(0)]
    [JsonProperty("game_id"), JsonPropertyName("game_id")]
    public long GameId { get; set; }

    [Key(1)]
    [JsonProperty("start_count"), JsonPropertyName("start_count")]
    public int StartCount { get; set; }

    [Key(2)]
    [JsonProperty("playtime_seconds"), JsonPropertyName("playtime_seconds")]
    public long PlaytimeSeconds { get; set; }

    /// <summary>
    /// Collection expressions start both lists empty, so a newly built instance holds empty lists
    /// instead of null.
    /// </summary>
    [Key(3)]
    [JsonProperty("cheat_stats"), JsonPropertyName("cheat_stats")]
    public List<CheatStatUploadDto> CheatStats { get; set; } = [];

    [Key(4)]
    [JsonProperty("cheat_stats_attempted"), JsonPropertyName("cheat_stats_attempted")]
    public List<CheatStatUploadDto> AttemptedCheatStats { get; set; } = [];

    /// <summary>
    /// Starts as "Unknown" until a value is assigned or read in.
    /// </summary>
    [Key(5)]
    [JsonProperty("platform_name"), JsonPropertyName("platform_name")]
    public string PlatformName { get; set; } = "Unknown";
}
