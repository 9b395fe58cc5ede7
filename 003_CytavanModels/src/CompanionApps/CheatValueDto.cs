/*
 * Pairs a cheat id with a new numeric value, serialized under snake_case JSON names.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

public class CheatValueDto
{
    [JsonPropertyName("cheat_id")]
    public long CheatId { get; set; }

    [JsonPropertyName("new_value")]
    public double NewValue { get; set; }
}
