using MessagePack;

namespace Cytavan.Models;

[MessagePackObject]
public class CheatGroupSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public string IconUri { get; set; } = null!;
}
