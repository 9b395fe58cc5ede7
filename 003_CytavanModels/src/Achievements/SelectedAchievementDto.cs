using System.Text.Json.Serialization;

namespace Cytavan.Models.Achievements;

public class SelectedAchievementDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonPropertyName("icon_uri")]
    public string IconUri { get; set; }
}
