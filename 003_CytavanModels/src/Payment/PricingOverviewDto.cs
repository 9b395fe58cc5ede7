using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class PricingOverviewDto
{
    [JsonPropertyName("currency_id")]
    public long CurrencyId { get; set; }

    [JsonPropertyName("currency_symbol")]
    public string CurrencySymbol { get; set; }

    [JsonPropertyName("game_count")]
    public int GameCount { get; set; }

    [JsonPropertyName("free_cheat_count")]
    public int FreeCheatCount { get; set; }

    [JsonPropertyName("premium_cheat_count")]
    public int PremiumCheatCount { get; set; }

    [JsonPropertyName("memberships")]
    public List<MembershipDto> Memberships { get; set; }

    [JsonPropertyName("trustpilot_image_path")]
    public string? TrustpilotImagePath { get; set; }

    [JsonPropertyName("trustpilot_number_of_ratings")]
    public string? TrustpilotNumberOfRatings { get; set; }

    [JsonPropertyName("trustpilot_overall_rating_number")]
    public string? TrustpilotOverallRatingNumber { get; set; }
}

/// <summary>Prices are decimals in the currency's unit (their scale is its decimal places).</summary>
public class MembershipDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("full_price")]
    public decimal FullPrice { get; set; }

    [JsonPropertyName("monthly_price")]
    public decimal MonthlyPrice { get; set; }

    [JsonPropertyName("runtime_days")]
    public int RuntimeDays { get; set; }

    [JsonPropertyName("is_recurring")]
    public bool IsRecurring { get; set; }
}
