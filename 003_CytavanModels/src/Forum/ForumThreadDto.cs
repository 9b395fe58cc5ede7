/*
 * JSON shape of a forum thread with view and post counts, announcement, sticky and closed flags,
 * and a nested category, creator and optional last-post details.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumThreadDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }

    [JsonPropertyName("creation_date")]
    public DateTime CreationDate { get; set; }

    [JsonPropertyName("post_count")]
    public int PostCount { get; set; }

    [JsonPropertyName("view_count")] 
    public int ViewCount { get; set; }

    [JsonPropertyName("is_announcement")]
    public bool IsAnnouncement { get; set; }

    [JsonPropertyName("is_sticky")]
    public bool IsSticky { get; set; }

    [JsonPropertyName("is_closed")]
    public bool IsClosed { get; set; }

    [JsonPropertyName("category")]
    public ForumCategoryDto Category { get; set; }

    [JsonPropertyName("creator")]
    public ForumThreadCreatorDto Creator { get; set; }

    /// <summary>
    /// This property is nullable, so a thread can arrive without last-post details.
    /// </summary>
    [JsonPropertyName("last_post_details")]
    public ForumThreadLastPostDetailsDto? LastPostDetails { get; set; }
    
    /// <summary>
    /// JsonIgnore keeps IsDeleted out of serialization in both directions, so it holds only what
    /// code assigns.
    /// </summary>
    [JsonIgnore]
    public bool IsDeleted { get; set; }
    
    [JsonIgnore]
    public bool PageNumber { get; set; }
}
