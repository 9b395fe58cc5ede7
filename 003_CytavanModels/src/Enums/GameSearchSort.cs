/*
 * Implicit values put TopGames at 1 and LatestGames at 2, the reverse of SortType.
 */
namespace Cytavan.Models.Enums;

public enum GameSearchSort
{
    Alphabetical,
    TopGames,
    LatestGames
}
