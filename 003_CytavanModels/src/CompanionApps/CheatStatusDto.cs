/*
 * Holds a cheat id with two nullable flags, so a payload can leave either flag null instead of
 * false.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

public class CheatStatusDto
{
    [JsonPropertyName("cheat_id")]
    public long CheatId { get; set; }
    
    [JsonPropertyName("mark_as_favourite")]
    public bool? MarkAsFavourite { get; set; }
    
    [JsonPropertyName("activate")]
    public bool? Activate { get; set; }
}
