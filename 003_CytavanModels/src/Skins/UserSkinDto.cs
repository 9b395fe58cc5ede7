namespace Cytavan.Models.Skins;

/// <summary>A skin as one user sees it: whether it is unlocked for them and what it brings.</summary>
public class UserSkinDto
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string InternalName { get; set; }
    public string ImageUri { get; set; }
    public int TierLevel { get; set; }
    public bool IsUnlocked { get; set; }
    public string? Soundpack { get; set; }
    public string? AvatarFrameUri { get; set; }
    public bool ContainsSoundpack => !string.IsNullOrEmpty(Soundpack);
}
