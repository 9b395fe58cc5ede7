using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameCategoryDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("icon_uri")]
    public string IconUri { get; set; }
}
