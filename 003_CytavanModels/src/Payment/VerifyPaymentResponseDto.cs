/*
 * The result of verifying a payment: a nullable success flag and an error code string, either of
 * which may be absent.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class VerifyPaymentResponseDto
{
    [JsonPropertyName("payment_successful")]
    public bool? PaymentSuccessful { get; set; }

    [JsonPropertyName("error_code")]
    public string ErrorCode { get; set; }
}
