using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumPostEditDto
{
    [JsonPropertyName("user_id")]
    public long UserId { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }
}
