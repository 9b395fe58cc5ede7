/*
 * Carries a reset token and the new password twice, written by System.Text.Json under snake_case
 * names such as new_password.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Client.Data.Objects;

public class ValidatePasswordResetDto
{
    [JsonPropertyName("token")]
    public string Token { get; set; }
    [JsonPropertyName("new_password")]
    public string NewPassword { get; set; }
    [JsonPropertyName("new_password_confirmation")]
    public string NewPasswordConfirmation { get; set; }
}
