/*
 * JSON shape of one forum post, linking its author, a quote and the thread it belongs to, with
 * like and dislike counts.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Forum;

public class ForumPostDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("likes")]
    public int Likes { get; set; }

    [JsonPropertyName("dislikes")]
    public int Dislikes { get; set; }

    [JsonPropertyName("creation_date")]
    public DateTime CreationDate { get; set; }

    [JsonPropertyName("creator")]
    public ForumPostCreatorDto Creator { get; set; }

    [JsonPropertyName("quote")]
    public ForumPostQuoteDto Quote { get; set; }

    /// <summary>
    /// This property is nullable, so a payload can carry no value here as well as true or false.
    /// </summary>
    [JsonPropertyName("reaction_by_user")]
    public bool? ReactionByUser { get; set; }
    
    /// <summary>
    /// Thread nests a ForumThreadDto, which in turn nests a category and a creator.
    /// </summary>
    [JsonPropertyName("thread")]
    public ForumThreadDto Thread { get; set; }
}
