/*
 * Request body naming a payment method, membership id and voucher code, plus an optional
 * newsletter choice.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class PaymentSetupDto
{
    [JsonPropertyName("payment_method")]
    public string PaymentMethod { get; set; }

    [JsonPropertyName("membership_id")]
    public long MembershipId { get; set; }

    [JsonPropertyName("voucher_code")]
    public string VoucherCode { get; set; }

    /// <summary>
    /// Nullable bool, so an omitted newsletter key stays distinct from an explicit false.
    /// </summary>
    [JsonPropertyName("newsletter")]
    public bool? Newsletter { get; set; }
}
