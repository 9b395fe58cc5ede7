using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Objects;

/// <summary>The categories and platforms the explore page filters by.</summary>
public class GameExploreFilterModel
{
    public List<GameCategoryDto> GameCategoryDtos { get; set; } = [];
    public List<GamePlatformDto> GamePlatforms { get; set; } = [];
}
