/*
 * Holds the reply to a payment preparation: voucher, counts, currency id, accepted payment method
 * names, pricing, chosen membership and billing details, the last three as nested DTOs.
 */
using Cytavan.Models.User;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class PaymentPrepareResponseDto
{
    [JsonPropertyName("voucher_code")]
    public string VoucherCode { get; set; }

    [JsonPropertyName("cheat_count")]
    public int CheatCount { get; set; }

    [JsonPropertyName("game_count")]
    public int GameCount { get; set; }

    [JsonPropertyName("currency_id")]
    public long CurrencyId { get; set; }

    [JsonPropertyName("payment_methods")]
    public List<string> PaymentMethods { get; set; }

    [JsonPropertyName("purchase_pricing")]
    public PurchasePricingDto PurchasePricing { get; set; }

    [JsonPropertyName("selected_membership")]
    public SelectedMembershipDto SelectedMembership { get; set; }

    [JsonPropertyName("user_billing_info")]
    public UserBillingInfoDto UserBillingInfo { get; set; }

    /// <summary>
    /// ErrorCode is the only member marked nullable, yet the other reference members have no
    /// initializer either, so each is null whenever its key is missing.
    /// </summary>
    [JsonPropertyName("error_code")]
    public string? ErrorCode { get; set; }
}
