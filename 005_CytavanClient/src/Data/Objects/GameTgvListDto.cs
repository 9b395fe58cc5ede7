using Cytavan.Models;
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Objects;

/// <summary>The versions of one game and the platforms they run on.</summary>
public class GameTgvListDto
{
    public long GameId { get; set; }
    public List<TgvSyncDto> Versions { get; set; } = [];
    public List<GamePlatformDto>? Platforms { get; set; }
}
