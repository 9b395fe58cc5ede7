namespace Cytavan.Client.Data.Objects;

/// <summary>What one crawl found: the installed games and the names of the launchers they were found under.</summary>
public class GameCrawlResultDto
{
    public List<long> FoundGameIds { get; set; } = [];
    public List<string> FoundPlatformNames { get; set; } = [];
}
