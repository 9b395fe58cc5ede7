namespace Cytavan.Client.Data.Enums;

/// <summary>The lists types for the home games.</summary>
public enum LatestUpdatesLists
{
    /// <summary>Games the user has installed.</summary>
    YourGames,

    /// <summary>GameVersions that have been added to the database.</summary>
    NewVersions,

    /// <summary>Games that have released since the user hasn't logged in.</summary>
    NewGames,
    Favorites = YourGames
}
