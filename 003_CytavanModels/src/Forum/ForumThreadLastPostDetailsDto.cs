/*
 * Summary of a thread's latest post: author name, avatar and frame URIs, creation time, text and
 * the author's selected achievements.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Forum;

public class ForumThreadLastPostDetailsDto
{
    [JsonPropertyName("username")]
    public string CreatorUsername { get; set; }
    
    [JsonPropertyName("avatar_uri")]
    public string CreatorAvatarUri { get; set; }
    
    [JsonPropertyName("frame_uri")]
    public string CreatorAvatarFrameUri { get; set; }
    
    /// <summary>
    /// JsonIgnore means CreatorAccountType is never read from the payload; it keeps the enum's
    /// default value until code assigns it.
    /// </summary>
    [JsonIgnore]
    public AccountTypes CreatorAccountType { get; set; }
    
    [JsonPropertyName("creation_date")]
    public DateTime CreationDate { get; set; }
    
    [JsonPropertyName("text")]
    public string Text { get; set; }
    
    [JsonPropertyName("creator_selected_achievements")]
    public List<SelectedAchievementDto> CreatorSelectedAchievements { get; set; }
}
