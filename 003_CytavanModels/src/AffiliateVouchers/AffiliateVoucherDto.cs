/*
 * Maps a voucher's id, code and validity window to snake_case JSON; EndDate is nullable, so a
 * voucher may carry no end date.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.AffiliateVouchers;

public class AffiliateVoucherDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }
    [JsonPropertyName("voucher_code")]
    public string VoucherCode { get; set; }
    [JsonPropertyName("start_date")]
    public DateTime StartDate { get; set; }
    [JsonPropertyName("end_date")]
    public DateTime? EndDate { get; set; }
}
