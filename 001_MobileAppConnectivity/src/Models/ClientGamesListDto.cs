using System.Text.Json.Serialization;

namespace MobileAppConnectivity.Models
{
    public class ClientGamesListDto
    {
        [JsonPropertyName("client_games")]
        public List<ClientGameDto> ClientGames { get; set; }
    }
}
