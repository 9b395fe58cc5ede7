/*
 * The explore page's default tile lists and categories. Each list starts empty rather than null,
 * so readers can iterate without null checks.
 */
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Objects;

/// <summary>The explore page's lists before any search.</summary>
public class GameExploreDefaultOverviewDto
{
    public List<GameTileClientDto> TopGames { get; set; } = [];
    public List<GameTileClientDto> FavouriteGames { get; set; } = [];
    public List<GameTileClientDto> FreeGames { get; set; } = [];
    public List<GameTileClientDto> LatestGames { get; set; } = [];
    public List<GameCategoryDto> GameCategories { get; set; } = [];
    public List<GameTileClientDto> InstalledGames { get; set; } = [];
}
