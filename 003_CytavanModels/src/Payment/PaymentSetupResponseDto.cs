using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

/// <summary>The action a payment method needs next; at most one of them is set, or ErrorCode.</summary>
public class PaymentSetupResponseDto
{
    [JsonPropertyName("payment_intent")]
    public string? PaymentIntent { get; set; }

    [JsonPropertyName("paypal_uri")]
    public string? PaypalUri { get; set; }

    [JsonPropertyName("bank_transfer_details")]
    public BankTransferDto? BankTransferDetails { get; set; }

    [JsonPropertyName("multibanco_details")]
    public MultibancoDto? MultibancoDetails { get; set; }

    [JsonPropertyName("error_code")]
    public string? ErrorCode { get; set; }
}

public class MultibancoDto
{
    [JsonPropertyName("entity")]
    public string? Entity { get; set; }

    [JsonPropertyName("reference")]
    public string? Reference { get; set; }

    [JsonPropertyName("amount_remaining")]
    public long AmountRemaining { get; set; }

    [JsonPropertyName("currency")]
    public string? Currency { get; set; }

    [JsonPropertyName("expiration_date")]
    public DateTime ExpirationDate { get; set; }

    [JsonPropertyName("voucher_url")]
    public string? VoucherURL { get; set; }
}
