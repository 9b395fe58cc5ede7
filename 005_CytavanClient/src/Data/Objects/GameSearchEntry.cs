using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Objects;

/// <summary>One row of the title bar's game search: a game or a game request.</summary>
public class GameSearchEntry
{
    public long Id { get; set; }
    public string? Title { get; set; }
    public List<string?>? AllTitles { get; set; }
    public int TopGameUserCount { get; set; }
    public string? CoverImageUrl { get; set; }
    public GameStatus GameStatus { get; set; }
    public GameRequestStates? GameRequestStatus { get; set; }
    public string? StatusText { get; set; }
}
