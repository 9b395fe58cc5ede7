/*
 * Tab identifier strings for the game details view, including a forum sub-tab.
 */
namespace Cytavan.Client.Data.Constants;

/// <summary>
/// Holds only constants, so instances carry no data.
/// </summary>
public readonly struct GameDetailsTabsConstants
{
    public const string AllCheatsTab = "all-cheats-tab";
    public const string FavoriteCheatsTab = "favorite-cheats-tab";
    public const string ForumTab = "forum-tab";

    #region forum sub-tabs

    public const string GuideTab = "guide-tab";

    #endregion forum sub-tabs
}
