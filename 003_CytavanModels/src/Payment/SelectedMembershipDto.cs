using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class SelectedMembershipDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("runtime_days")]
    public int RuntimeDays { get; set; }

    [JsonPropertyName("is_recurring")]
    public bool IsRecurring { get; set; }
}
