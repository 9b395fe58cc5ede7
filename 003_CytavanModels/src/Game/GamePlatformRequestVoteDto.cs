using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GamePlatformRequestVoteDto
{
    [JsonPropertyName("game_id")]
    public long GameId { get; set; }

    [JsonPropertyName("platform_id")]
    public long PlatformId { get; set; }
}
