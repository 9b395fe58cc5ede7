/*
 * Carries achievement data as JSON through System.Text.Json, with each property mapped to a
 * snake_case name by its attribute. The nullable group, level, progress and unlock-date fields
 * stay null when the JSON omits them or sends null. A second, smaller type pairs one achievement
 * id with a notification flag.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Achievements;

public class AchievementDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }
    [JsonPropertyName("icon_uri")]
    public string IconUri { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonPropertyName("description")]
    public string Description { get; set; }
    [JsonPropertyName("is_premium")]
    public bool IsPremium { get; set; }
    [JsonPropertyName("is_hidden")]
    public bool IsHidden { get; set; }
    [JsonPropertyName("is_unlocked")]
    public bool IsUnlocked { get; set; }
    [JsonPropertyName("is_multilevel")]
    public bool IsMultilevel { get; set; }
    [JsonPropertyName("is_selected")]
    public bool IsSelected { get; set; }
    [JsonPropertyName("achievement_group")]
    public int? AchievementGroup { get; set; }
    [JsonPropertyName("achievement_level")]
    public int? AchievementLevel { get; set; }
    [JsonPropertyName("achievement_progress")]
    public int? AchievementProgress { get; set; }
    [JsonPropertyName("frame_uri")]
    public string FrameUri { get; set; }
    [JsonPropertyName("unlocked_date")]
    public DateTime? UnlockedDate { get; set; }
    [JsonPropertyName("has_been_notified")]
    public bool HasBeenNotified { get; set; }
}

/// <summary>
/// This type has no property-name attributes, so System.Text.Json uses the C# names as written
/// unless the serializer options set a naming policy. It does not follow the snake_case names used
/// above.
/// </summary>
public class UnlockAchievementDto
{
    public long AchievementId { get; set; }
    public bool UserHasBeenNotified { get; set; }
}
