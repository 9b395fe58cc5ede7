/*
 * Describes one cheat for a companion app as snake_case JSON through System.Text.Json, including
 * its status, activation and favourite flags and its sort position.
 */
using Cytavan.Models.Enums;
using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

public class ClientCheatDto
{
    [JsonPropertyName("cheat_id")]
    public long CheatId { get; set; }
    /// <summary>
    /// Unlike CheatDataDto.CheatGroupId, this is not nullable, so a missing group reads as 0.
    /// </summary>
    [JsonPropertyName("cheat_group_id")]
    public long CheatGroupId { get; set; }
    [JsonPropertyName("first_visible_dependency")]
    public long FirstVisibleDependency { get; set; }
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("description")]
    public string Description { get; set; }
    [JsonPropertyName("status")]
    public CheatStatus Status { get; set; }
    [JsonPropertyName("is_script")]
    public bool IsScript { get; set; }
    [JsonPropertyName("is_display_only")]
    public bool IsDisplayOnly { get; set; }
    [JsonPropertyName("is_activated")]
    public bool IsActivated { get; set; }
    [JsonPropertyName("is_hardcore")]
    public bool IsHardcore { get; set; }
    /// <summary>
    /// Value, ValueMin and ValueMax are nullable doubles that start as null, so a cheat with no
    /// numeric value keeps null rather than 0.
    /// </summary>
    [JsonPropertyName("value")]
    public double? Value { get; set; } = null;
    [JsonPropertyName("value_min")]
    public double? ValueMin { get; set; } = null;
    [JsonPropertyName("value_max")]
    public double? ValueMax { get; set; } = null;
    [JsonPropertyName("is_favourite")]
    public bool IsFavourite { get; set; }
    [JsonPropertyName("sort_index")]
    public int SortIndex { get; set; }
    [JsonPropertyName("is_stateful_pointer")]
    public bool IsStatefulPointer { get; set; }

}
