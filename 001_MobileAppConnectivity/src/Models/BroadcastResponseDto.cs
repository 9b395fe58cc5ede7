using System.Text.Json.Serialization;

namespace MobileAppConnectivity.Models
{
    public class BroadcastResponseDto
    {
        [JsonPropertyName("computer_name")]
        public string ComputerName { get; set; }
        [JsonPropertyName("server_port_number")]
        public int ServerPortNumber { get; set; }
        [JsonPropertyName("current_game_name")]
        public string CurrentGameName { get; set; }
    }
}
