using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class SkinPriceDto
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("price")] public decimal Price { get; set; }
}

public class SkinsPricingOverviewDto
{
    [JsonPropertyName("currency_id")] public long CurrencyId { get; set; }
    [JsonPropertyName("currency_symbol")] public string CurrencySymbol { get; set; }
    [JsonPropertyName("skin_prices")] public List<SkinPriceDto> SkinPrices { get; set; }
}
