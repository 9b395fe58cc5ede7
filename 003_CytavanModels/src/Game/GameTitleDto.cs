/*
 * A localized game title usable with both System.Text.Json and MessagePack; MessagePack keys 0 to
 * 3 fix each field's position in the binary layout.
 */
using System.Text.Json.Serialization;
using MessagePack;

namespace Cytavan.Models.Game;

[MessagePackObject]
public class GameTitleDto
{
    /// <summary>
    /// Changing or reusing a Key index breaks the reading of data written with the old layout.
    /// </summary>
    [Key(0)]
    [JsonPropertyName("title")]
    public string Title { get; set; }

    [Key(1)]
    [JsonPropertyName("alternative_title")]
    public string? AlternativeTitle { get; set; }

    [Key(2)]
    [JsonPropertyName("language_id")]
    public long LanguageId { get; set; }

    [Key(3)]
    [JsonPropertyName("cover_uri")]
    public string CoverUri { get; set; }
}
