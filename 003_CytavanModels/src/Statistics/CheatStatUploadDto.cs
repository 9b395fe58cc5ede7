/*
 * Per-cheat activation counter that serializes as MessagePack by integer key and as JSON through
 * both Newtonsoft and System.Text.Json under identical names.
 */
using MessagePack;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Statistics;

[MessagePackObject]
public class CheatStatUploadDto
{
    [Key(0)]
    [JsonProperty("cheat_id"), JsonPropertyName("cheat_id")]
    public long CheatId { get; set; }

    [Key(1)]
    [JsonProperty("activation_count"), JsonPropertyName("activation_count")]
    public long ActivationCount { get; set; }
}
