/*
 * A firewall rule entry that serializes both to JSON with snake_case names and to MessagePack,
 * where the Key indices fix the field order.
 */
using System.Text.Json.Serialization;
using MessagePack;

namespace Cytavan.Models.Game;

[MessagePackObject]
public class GameFirewallRuleDto
{
    [JsonPropertyName("process_name")]
    [Key(0)]
    public string ProcessName { get; set; }

    [JsonPropertyName("eac_folder")]
    [Key(1)]
    public string EacFolder { get; set; }
}
