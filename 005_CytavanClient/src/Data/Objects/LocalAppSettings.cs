/*
 * Stores window size, position and maximized state, plus the home page's drawer, sort and filter
 * choices, as one MessagePack object. The constructor supplies the defaults for a fresh settings
 * object.
 */
using MessagePack;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Data.Objects;

[MessagePackObject()]
public class LocalAppSettings
{
    /// <summary>
    /// Each key number fixes a member's slot in the serialized array, so changing or reusing a
    /// number makes data saved earlier read into the wrong member.
    /// </summary>
    [MessagePack.Key(0)]
    public int WindowWidth { get; set; }

    [MessagePack.Key(1)]
    public int WindowHeight { get; set; }

    [MessagePack.Key(2)]
    public int WindowX { get; set; }

    [MessagePack.Key(3)]
    public int WindowY { get; set; }

    [MessagePack.Key(4)]
    public bool IsMaximized { get; set; }


    [MessagePack.Key(5)]
    public bool HomeDrawerOpen { get; set; }

    [MessagePack.Key(6)]
    public HomeMyGamesSort HomeMyGamesSort { get; set; }

    [MessagePack.Key(7)]
    public HomeMyGamesFilter HomeMyGamesFilter { get; set; }

    /// <summary>
    /// IgnoreMember keeps these static minimums out of the serialized data; the constructor uses
    /// them as the starting size of 1280 by 834.
    /// </summary>
    [MessagePack.IgnoreMember]
    public static int MinWindowWidth { get; } = 1280;

    [MessagePack.IgnoreMember]
    public static int MinWindowHeight { get; } = 834;

    public LocalAppSettings()
    {
        WindowWidth = MinWindowWidth;
        WindowHeight = MinWindowHeight;
        // X and Y both start at int.MinValue, a value no ordinary window coordinate takes.
        WindowX = int.MinValue;
        WindowY = int.MinValue;

        HomeDrawerOpen = true;
        HomeMyGamesSort = HomeMyGamesSort.LastPlayed;
        HomeMyGamesFilter = HomeMyGamesFilter.InstalledGames;
    }
}
