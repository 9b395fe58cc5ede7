/*
 * Explicit values put LatestGames at 1 and TopGames at 2; GameSearchSort numbers these two the
 * other way round.
 */
namespace Cytavan.Models.Enums;

public enum SortType
{
    Alphabetical = 0,
    LatestGames = 1,
    TopGames = 2
}
