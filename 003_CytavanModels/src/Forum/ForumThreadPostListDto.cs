/*
 * JSON shape of a thread together with a list of its posts: it repeats the thread fields, then
 * adds the posts and a page number.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumThreadPostListDto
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

    [JsonPropertyName("creator")]
    public ForumThreadCreatorDto Creator { get; set; }

    /// <summary>
    /// The property is named ForumCategory but is still read from the JSON field "category".
    /// </summary>
    [JsonPropertyName("category")]
    public ForumCategoryDto ForumCategory { get; set; }

    [JsonPropertyName("posts")]
    public List<ForumPostDto> Posts { get; set; }

    /// <summary>
    /// PageNumber is an int serialized as page_number.
    /// </summary>
    [JsonPropertyName("page_number")]
    public int PageNumber { get; set; }
}
