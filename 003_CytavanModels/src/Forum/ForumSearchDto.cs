/*
 * One forum search hit: ResultType, read from the JSON field "type", sits beside slots for a
 * category, a thread and a post.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Forum;

public class ForumSearchDto
{
    [JsonPropertyName("type")]
    public ForumSearchResultType ResultType { get; set; }
    
    [JsonPropertyName("category")]
    public ForumCategoryDto Category { get; set; }  
    
    [JsonPropertyName("thread")]
    public ForumThreadDto Thread { get; set; } 
    
    [JsonPropertyName("post")]
    public ForumPostDto Post { get; set; }
}
