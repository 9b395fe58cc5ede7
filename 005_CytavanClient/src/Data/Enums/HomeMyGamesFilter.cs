/*
 * Filters for the home My Games list: installed games or favorite games.
 */
namespace Cytavan.Client.Data.Enums;

public enum HomeMyGamesFilter
{
    InstalledGames,
    FavoriteGames,
}
