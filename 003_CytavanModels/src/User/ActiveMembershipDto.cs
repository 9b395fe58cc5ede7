/*
 * Carries a user's active membership state for JSON exchange, with snake_case names fixed by
 * JsonPropertyName attributes and no logic of its own.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.User;

public class ActiveMembershipDto
{
    [JsonPropertyName("date")]
    public DateTime Date { get; set; }

    [JsonPropertyName("membership_id")]
    public long? MembershipId { get; set; }

    [JsonPropertyName("is_cancelled")]
    public bool IsCancelled { get; set; }

    /// <summary>
    /// Price is nullable but CurrencyDecimals is not, so CurrencyDecimals reads 0 whenever the JSON
    /// omits it.
    /// </summary>
    [JsonPropertyName("price")]
    public int? Price { get; set; }

    [JsonPropertyName("currency_symbol")]
    public string? CurrencySymbol { get; set; }

    [JsonPropertyName("currency_decimals")]
    public int CurrencyDecimals { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = null!;

    [JsonPropertyName("is_disputed")]
    public bool IsDisputed { get; set; }

    [JsonPropertyName("number_of_months")]
    public int? NumberOfMonths { get; set; }
}
