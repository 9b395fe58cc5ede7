using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumPostAddDto
{
    [JsonPropertyName("user_id")]
    public long UserId { get; set; }

    [JsonPropertyName("thread_id")]
    public long ThreadId { get; set; }

    [JsonPropertyName("quote_id")]
    public long? QuoteId { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }
}
