/*
 * Carries the game id, version id, optional name and cover URI for one active-game tile.
 */
namespace Cytavan.Client.Data.Objects;

public class ActiveGameTileDto
{
    public long GameId { get; set; }

    public long VersionId { get; set; }

    public string? Name { get; set; }

    public string? CoverUri { get; set; }
}
