/*
 * Keeps the client's local database as one MessagePack object: a version, a last-modified time,
 * the synced data payload, installed game ids and a few per-user flags and maps. The constructor
 * creates empty collections, so callers can add items without null checks.
 */
using MessagePack;
using Cytavan.Models;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Objects;

[MessagePackObject]
public class LocalDb
{
    [MessagePack.Key(0)]
    public int Version { get; } = 1;

    [MessagePack.Key(1)]
    public DateTime LastModified { get; set; }

    [MessagePack.Key(2)]
    public DataSyncDto? Data { get; set; }

    [MessagePack.Key(3)]
    public HashSet<long> InstalledGameIds { get; set; }

    [MessagePack.Key(4)]
    public string? LastTrustedAppDevice { get; set; }

    [MessagePack.Key(5)]
    public HashSet<long> RedHintsSeen { get; set; }

    [MessagePack.Key(6)]
    public bool HasSeenWelcomeOverlay { get; set; }

    /// <summary>
    /// Keyed by game id and holding a platform id, both as long values.
    /// </summary>
    [MessagePack.Key(7)]
    public Dictionary<long, long> LastSelectedPlatformIdForGame { get; set; }

    [MessagePack.Key(8)]
    public bool HasSeenAchievementsInfoOverlay { get; set; }

    /// <summary>
    /// This member and LastTrustedAppDevice are not set in the constructor, so on a new object they
    /// start null.
    /// </summary>
    [MessagePack.Key(9)]
    public string? HardwareProfileId { get; set; }

    public LocalDb()
    {
        InstalledGameIds = new HashSet<long>();
        RedHintsSeen = new HashSet<long>();
        LastSelectedPlatformIdForGame = new Dictionary<long, long>();
    }
}
