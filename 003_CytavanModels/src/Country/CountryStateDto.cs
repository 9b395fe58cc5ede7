using System.Text.Json.Serialization;

namespace Cytavan.Models.Country;

public class CountryStateDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }
}
