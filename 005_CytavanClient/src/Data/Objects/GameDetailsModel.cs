using Cytavan.Models;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Objects;

/// <summary>A game as the details page shows it, built from the synced data in the UI language.</summary>
public class GameDetailsModel
{
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? CoverUri { get; set; }
    public int CheatCount { get; set; }
    public List<string> PublisherNames { get; set; } = [];
    public List<string> DeveloperNames { get; set; } = [];
    public short ReleaseYear { get; set; }
    public List<GamePlatformSyncDto> Platforms { get; set; } = [];
    public List<GameCategorySyncDto> Categories { get; set; } = [];
    public string? Hint { get; set; }
    public bool IsFavorite { get; set; }
    public bool IsInstalled { get; set; }
    public List<TgvSyncDto> Versions { get; set; } = [];
    public DateTime? GamePassStartDate { get; set; }
    public DateTime? GamePassEndDate { get; set; }
    public DateTime? FreeCheatsEndDate { get; set; }
    public bool HasFreeCheats { get; set; }
    public long ForumCategoryId { get; set; }
    public bool IsRetired { get; set; }
    public DateTime? RetiredDate { get; set; }
    public string? RetiredReasonText { get; set; }
    public string? AffiliateLinkUrl { get; set; }
    public string? AffiliateButtonText { get; set; }
    /// <summary>Patch state per platform, from the selected version's cheat info.</summary>
    public Dictionary<GamePlatforms, PatchUpdateStatus> PlatformUpdates { get; set; } = [];
    /// <summary>The selected version prepares the game itself, so the activate-first cheats are not offered.</summary>
    public bool IsPrepareAutomatic { get; set; }
    /// <summary>The trainer's dependencies are outdated; the cheat lists show that instead of the cheats.</summary>
    public bool HasInvalidDependencies { get; set; }
    /// <summary>The game runs with administrator rights, so the trainer needs them too.</summary>
    public bool RequiresAdminRights { get; set; }
}
