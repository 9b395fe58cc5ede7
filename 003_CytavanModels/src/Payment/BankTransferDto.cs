/*
 * Carries bank transfer details for a payment intent, mapped to snake_case JSON names through
 * System.Text.Json attributes, with every string field nullable.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class BankTransferDto
{
    [JsonPropertyName("payment_intent_id")]
    public string? PaymentIntentId { get; set; }

    [JsonPropertyName("bic")]
    public string? BIC { get; set; }

    [JsonPropertyName("iban")]
    public string? IBAN { get; set; }

    [JsonPropertyName("account_holder_name")]
    public string? AccountHolderName { get; set; }

    [JsonPropertyName("reference")]
    public string? Reference { get; set; }

    /// <summary>
    /// Non-nullable long, so a missing amount_remaining key reads as 0 rather than null.
    /// </summary>
    [JsonPropertyName("amount_remaining")]
    public long AmountRemaining { get; set; }

    [JsonPropertyName("currency")]
    public string? Currency { get; set; }
}
