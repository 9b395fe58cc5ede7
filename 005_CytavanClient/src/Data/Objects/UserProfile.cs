/*
 * Persists one user's client profile as a MessagePack object: nested app settings, favorite cheat
 * and game ids, per-id custom values and hotkeys, last-played and page-visit times, and flags and
 * counters that decide whether overlays show. The constructor creates every collection and the
 * nested settings, so a new profile starts with empty containers rather than nulls.
 */
using MessagePack;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Objects;

[MessagePackObject]
public class UserProfile
{
    [MessagePack.Key(0)]
    public UserProfileAppSettings AppSettings { get; set; }

    [MessagePack.Key(1)]
    public HashSet<long> FavoriteCheatIds { get; set; }

    [MessagePack.Key(2)]
    public HashSet<long> FavoriteGameIds { get; set; }

    [MessagePack.Key(3)]
    public Dictionary<long, string> CustomValues { get; set; }

    [MessagePack.Key(4)]
    public Dictionary<long, string> CustomHotkeys { get; set; }
    
    [MessagePack.Key(5)]
    public Dictionary<long, DateTime> LastPlayedGames { get; set; }

    [MessagePack.Key(6)]
    public bool HasBeenPremium { get; set; }

    /// <summary>
    /// This flag defaults to false, but the client tour and new feature flags below default to
    /// true, so a fresh profile hides those two overlays.
    /// </summary>
    [MessagePack.Key(7)]
    public bool DontShowPremiumExpiredOverlay { get; set; } = false;

    #region Overlay Settings

    /// <summary>
    /// Keys 13 and 14 are declared before keys 8 to 12. MessagePack matches members by key number,
    /// not by where they sit in the file, so this ordering does not change the format.
    /// </summary>
    [MessagePack.Key(13)]
    public bool DontShowClientTour { get; set; } = true;

    [MessagePack.Key(14)]
    public bool DontShowNewFeatureOverlay { get; set; } = true;

    #endregion Overlay Settings

    [MessagePack.Key(8)]
    public HashSet<long> NotificationsSeen { get; set; }

    /// <summary>
    /// This member and the last-shown, reset and survey times below get no initial value, so on a
    /// new profile they hold DateTime.MinValue.
    /// </summary>
    [MessagePack.Key(9)]
    public DateTime FirstClientLogin { get; set; }

    [MessagePack.Key(10)]
    public DateTime LastTimeTrustpilotOverlayShown { get; set; }

    /// <summary>
    /// Shown counts start at 0 and are plain ints with no upper bound set here.
    /// </summary>
    [MessagePack.Key(11)]
    public int TimesTrustpilotOverlayShown { get; set; }

    [MessagePack.Key(12)]
    public string? TrustpilotInvitationLink { get; set; }

    /// <summary>
    /// Starts at 0, so a new profile has recorded no update overlay version as seen.
    /// </summary>
    [MessagePack.Key(15)]
    public int LastSeenNewUpdateOverlayVersion { get; set; } = 0;

    [MessagePack.Key(16)] public HashSet<long> CompletedSurveys { get; set; }
    [MessagePack.Key(17)] public bool DontShowSurveyOverlay { get; set; }
    [MessagePack.Key(18)] public DateTime LastTimeSurveyOverlayShown { get; set; }
    [MessagePack.Key(19)] public int TimesSurveyOverlayShown { get; set; } = 0;

    [MessagePack.Key(20)] public bool DontShowGameMiniTutorial { get; set; } = false;

    [MessagePack.Key(21)] public DateTime LastClientResetTime { get; set; }
    [MessagePack.Key(22)] public int ClientResetCounter { get; set; } = 0;

    /// <summary>
    /// Maps a game id to a visit time, and like LastPlayedGames it starts as an empty dictionary.
    /// </summary>
    [MessagePack.Key(23)]
    public Dictionary<long, DateTime> LastTimeGamePageVisited { get; set; }

    [MessagePack.Key(24)]
    public bool HasSeenNPSSurveyOverlay { get; set; }

    [MessagePack.Key(25)]
    public bool HasSeenSkinSurveyOverlay { get; set; }


    public UserProfile()
    {
        AppSettings = new UserProfileAppSettings();
        FavoriteCheatIds = new HashSet<long>();
        FavoriteGameIds = new HashSet<long>();
        CustomValues = new Dictionary<long, string>();
        CustomHotkeys = new Dictionary<long, string>();
        LastPlayedGames = new Dictionary<long, DateTime>();
        LastTimeGamePageVisited = new Dictionary<long, DateTime>();
        NotificationsSeen = new HashSet<long>();

        CompletedSurveys = new HashSet<long>();
    }
}
