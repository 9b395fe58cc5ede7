using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

public class GameStatusDto
{
    [JsonPropertyName("game_id")]
    public long GameId { get; set; }

    [JsonPropertyName("mark_as_favourite")]
    public bool? MarkAsFavourite { get; set; }

    [JsonPropertyName("activate")]
    public bool? Activate { get; set; }
}
