/*
 * Carries one skin's data for MessagePack serialization, where each integer key, not the property
 * name, fixes that field's position in the serialized form.
 */
using MessagePack;

namespace Cytavan.Models;

[MessagePackObject]
public class SkinSyncDTO
{
    /// <summary>
    /// Sender and receiver must agree on these key numbers, so renumbering or reusing one misreads
    /// fields serialized earlier.
    /// </summary>
    [Key(0)]
    public long Id { get; set; }

    [Key(1)]
    public string? Name { get; set; }

    [Key(2)]
    public string? InternalName { get; set; }

    [Key(3)]
    public string? ImageUri { get; set; }

    [Key(4)]
    public int TierLevel { get; set; }

    [Key(5)]
    public bool IsFreeForAll { get; set; }

    [Key(6)]
    public bool IsFreeForPremium { get; set; }

    [Key(7)]
    public bool UnlockableByFree { get; set; }

    [Key(8)]
    public bool UnlockableByPremium { get; set; }

    [Key(9)]
    public string? Soundpack { get; set; }

    [Key(10)]
    public string? AvatarFrameUri { get; set; }
}
