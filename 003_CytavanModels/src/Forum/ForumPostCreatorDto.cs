/*
 * JSON shape of a forum post's author: id, username, avatar and frame URIs, post count, account
 * type and an optional list of selected achievements.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Forum;

public class ForumPostCreatorDto
{    
    [JsonPropertyName("user_id")]
    public long UserId { get; set; }
    
    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("avatar_uri")]
    public string AvatarUri { get; set; }

    /// <summary>
    /// The property AvatarFrameUri maps to the shorter JSON name frame_uri.
    /// </summary>
    [JsonPropertyName("frame_uri")]
    public string AvatarFrameUri { get; set; }

    [JsonPropertyName("post_count")]
    public int PostCount { get; set; }
    
    [JsonPropertyName("account_type")]
    public AccountTypes AccountType { get; set; }
    
    /// <summary>
    /// This property is nullable, so it is null when the payload omits it.
    /// </summary>
    [JsonPropertyName("selected_achievements")]
    public List<SelectedAchievementDto>? SelectedAchievements { get; set; }
}
