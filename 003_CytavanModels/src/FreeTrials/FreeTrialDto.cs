/*
 * Free trial state: a required voucher, the time left to activate it as a TimeSpan, and urgent and
 * notified flags; object initializers that omit Voucher fail to compile.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Vouchers;

namespace Cytavan.Models.FreeTrials;

public class FreeTrialDto
{
    [JsonPropertyName("voucher")]
    public required VoucherDto Voucher { get; set; }

    [JsonPropertyName("time_left_to_activate")]
    public TimeSpan TimeLeftToActivate { get; set; }

    [JsonPropertyName("is_urgent")]
    public bool IsUrgent { get; set; }

    [JsonPropertyName("is_notified")]
    public bool IsNotified { get; set; }
}
