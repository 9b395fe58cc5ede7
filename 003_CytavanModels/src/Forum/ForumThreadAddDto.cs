using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumThreadAddDto
{
    [JsonPropertyName("user_id")]
    public long UserId { get; set; }

    [JsonPropertyName("category_id")]
    public long CategoryId { get; set; }

    [JsonPropertyName("language_id")]
    public long LanguageId { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }
}
