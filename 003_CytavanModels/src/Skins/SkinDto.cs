using System.Text.Json.Serialization;

namespace Cytavan.Models.Skins;

public class SkinDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("image_uri")]
    public string ImageUri { get; set; }

    [JsonPropertyName("tier_level")]
    public int TierLevel { get; set; }
}
