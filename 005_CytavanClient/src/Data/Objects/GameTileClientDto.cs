/*
 * Holds what one game tile displays: id, name, cover, cheat count, favorite and installed flags,
 * an optional version and platform, and pass and update dates. It has no behavior, so callers fill
 * and read every property.
 */
using Cytavan.Models.Extensions;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Objects;

public class GameTileClientDto
{
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? CoverUri { get; set; }
    public int CheatCount { get; set; }

    public bool IsFavorite { get; set; }
    public bool IsInstalled { get; set; }

    public long? VersionId { get; set; }
    public string? PlatformName { get; set; }
    public bool OverrideActiveGame { get; set; }

    /// <summary>
    /// These dates are nullable, so a tile with no pass period leaves them null instead of using
    /// DateTime.MinValue.
    /// </summary>
    public DateTime? GamePassStartDate { get; set; }
    public DateTime? GamePassEndDate { get; set; }
    public DateTime? LastUpdated { get; set; }
    public bool IsRetired { get; set; }
}
