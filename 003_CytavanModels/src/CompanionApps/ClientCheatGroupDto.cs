using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

/// <summary>
/// A cheat group for companion apps; ClientCheatDto.CheatGroupId points to its Id.
/// </summary>
public class ClientCheatGroupDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("icon_uri")]
    public string IconUri { get; set; }
}
