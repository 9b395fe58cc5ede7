/*
 * Carries the platform and category lists for the explore overview, serialized to JSON under
 * lower-case names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameExploreOverviewDto
{
    [JsonPropertyName("platforms")]
    public List<GamePlatformDto> Platforms { get; set; }

    [JsonPropertyName("categories")]
    public List<GameCategoryDto> Categories { get; set; }
}
