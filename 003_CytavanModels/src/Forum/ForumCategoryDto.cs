using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumCategoryDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("image_uri")]
    public string ImageUri { get; set; }

    [JsonPropertyName("thread_count")]
    public int ThreadCount { get; set; }

    [JsonPropertyName("is_general_category")]
    public bool IsGeneralCategory { get; set; }

    /// <summary>
    /// Null when the category has no thread yet.
    /// </summary>
    [JsonPropertyName("last_thread_details")]
    public ForumCategoryLastThreadDetailsDto? LastThreadDetails { get; set; }
}

public class ForumCategoryLastThreadDetailsDto
{
    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("avatar_uri")]
    public string CreatorAvatarUri { get; set; }

    [JsonPropertyName("frame_uri")]
    public string CreatorFrameUri { get; set; }

    [JsonPropertyName("creation_date")]
    public DateTime? CreationDate { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }
}
