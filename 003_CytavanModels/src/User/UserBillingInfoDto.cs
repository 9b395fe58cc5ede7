/*
 * Holds billing details for JSON exchange under snake_case names. CountryId is required, while the
 * state, names and zip code may be null.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.User;

public class UserBillingInfoDto
{
    [JsonPropertyName("country_id")]
    public long CountryId { get; set; }

    [JsonPropertyName("country_state_id")]
    public long? CountryStateId { get; set; }

    [JsonPropertyName("firstname")]
    public string? Firstname { get; set; }

    [JsonPropertyName("lastname")]
    public string? Lastname { get; set; }

    [JsonPropertyName("zipcode")]
    public string? Zipcode { get; set; }
}
