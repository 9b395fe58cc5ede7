/*
 * Sort orders for My Games: last played, or title ascending or descending.
 */
namespace Cytavan.Client.Data.Enums;

public enum HomeMyGamesSort
{
    LastPlayed,
    TitleAscending,
    TitleDescending,
}
