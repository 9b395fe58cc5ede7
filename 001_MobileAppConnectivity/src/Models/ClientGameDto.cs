using System.Text.Json.Serialization;

namespace MobileAppConnectivity.Models
{
    public class ClientGameDto
    {
        [JsonPropertyName("game_id")]
        public long GameId { get; set; }
        [JsonPropertyName("is_favourite")]
        public bool IsFavourite { get; set; }
    }
}
