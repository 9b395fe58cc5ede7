/*
 * JSON shape of a thread's author, with the same fields and JSON names as ForumPostCreatorDto but
 * kept as a separate type, so a change to one does not carry over to the other.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Forum;

public class ForumThreadCreatorDto
{
    [JsonPropertyName("user_id")]
    public long UserId { get; set; }

    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("avatar_uri")]
    public string AvatarUri { get; set; }

    [JsonPropertyName("frame_uri")]
    public string AvatarFrameUri { get; set; }

    [JsonPropertyName("post_count")]
    public int PostCount { get; set; }
    
    [JsonPropertyName("account_type")]
    public AccountTypes AccountType { get; set; }
    
    [JsonPropertyName("selected_achievements")]
    public List<SelectedAchievementDto>? SelectedAchievements { get; set; }
}
