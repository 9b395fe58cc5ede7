/*
 * Holds a text body that is excluded from JSON serialization entirely.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.GtcAndPrivacy;

public class PrivacyAndGtcDto
{
    [JsonIgnore]
    public string Text { get; set; }
}
