/*
 * Login request fields: a hardware profile id, a login name and password, a scheme, and an
 * external id and token, each nullable so any of them can be omitted.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.User;

public class UserLoginDto
{
    [JsonPropertyName("hardware_profile_id")]
    public string? HardwareProfileId { get; set; }

    [JsonPropertyName("login_name")]
    public string? LoginName { get; set; }

    [JsonPropertyName("password")]
    public string? Password { get; set; }

    [JsonPropertyName("scheme")]
    public string? Scheme { get; set; }

    [JsonPropertyName("external_id")]
    public string? ExternalId { get; set; }

    [JsonPropertyName("external_token")]
    public string? ExternalToken { get; set; }
}
