using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumPostQuoteDto
{
    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("creation_date")]
    public DateTime CreationDate { get; set; }

    [JsonPropertyName("creator")]
    public ForumPostCreatorDto Creator { get; set; }
}
