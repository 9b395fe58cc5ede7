/*
 * Minimal request pairing a membership id with a voucher code under the same JSON keys
 * PaymentSetupDto uses.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class PreparePaymentDto
{
    [JsonPropertyName("membership_id")]
    public long MembershipId { get; set; }

    [JsonPropertyName("voucher_code")]
    public string VoucherCode { get; set; }
}
