/*
 * One hint text tagged with a language id, serializable as JSON or as MessagePack keyed by index.
 */
using System.Text.Json.Serialization;
using MessagePack;

namespace Cytavan.Models.Game;

[MessagePackObject]
public class GameHintsDto
{
    [JsonPropertyName("language_id")]
    [Key(0)]
    public long LanguageId { get; set; }

    [JsonPropertyName("hint")]
    [Key(1)]
    public string Hint { get; set; }
}
