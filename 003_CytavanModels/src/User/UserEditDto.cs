using System.Text.Json.Serialization;

namespace Cytavan.Models.User;

/// <summary>
/// The whole editable state of the signed-in user; the server applies every member.
/// </summary>
public class UserEditDto
{
    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("email")]
    public string Email { get; set; }

    [JsonPropertyName("firstname")]
    public string? Firstname { get; set; }

    [JsonPropertyName("lastname")]
    public string? Lastname { get; set; }

    [JsonPropertyName("birthdate")]
    public DateTime? Birthdate { get; set; }

    [JsonPropertyName("gender_id")]
    public long? GenderId { get; set; }

    [JsonPropertyName("country_id")]
    public long CountryId { get; set; }

    [JsonPropertyName("country_state_id")]
    public long? CountryStateId { get; set; }

    [JsonPropertyName("city")]
    public string? City { get; set; }

    [JsonPropertyName("street")]
    public string? Street { get; set; }

    [JsonPropertyName("zipcode")]
    public string? Zipcode { get; set; }

    [JsonPropertyName("contact_language_id")]
    public long ContactLanguageId { get; set; }

    [JsonPropertyName("sign_up")]
    public bool SignUp { get; set; }

    [JsonPropertyName("avatar_frame_uri")]
    public string? AvatarFrameUri { get; set; }

    [JsonPropertyName("password")]
    public string? Password { get; set; }

    [JsonPropertyName("old_password")]
    public string? OldPassword { get; set; }

    /// <summary>Base64 of the new avatar; an empty string removes it, null keeps it.</summary>
    [JsonPropertyName("avatar_file_data")]
    public string? AvatarFileData { get; set; }

    [JsonPropertyName("dont_show_trustpilot")]
    public bool DontShowTrustpilot { get; set; }
}
