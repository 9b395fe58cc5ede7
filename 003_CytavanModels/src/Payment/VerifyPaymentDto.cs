/*
 * The input for verifying a payment: three init-only tokens read from JSON, plus a FirstRequest
 * flag that serializes under its C# name.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class VerifyPaymentDto
{
    public bool FirstRequest { get; set; }

    [JsonPropertyName("ba_token")]
    public string BaToken { get; init; }

    [JsonPropertyName("token")]
    public string Token { get; init; }

    [JsonPropertyName("payment_intent")]
    public string PaymentIntent { get; init; }
}
