using Cytavan.Models.User;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class SkinsPricingOverviewDto
{
    [JsonPropertyName("currency_id")]
    public long CurrencyId { get; set; }

    [JsonPropertyName("currency_symbol")]
    public string? CurrencySymbol { get; set; }

    [JsonPropertyName("skin_prices")]
    public List<SkinPriceDto>? SkinPrices { get; set; }
}

public class SkinPriceDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("price")]
    public decimal Price { get; set; }
}

public class SkinPaymentSetupDto
{
    [JsonPropertyName("skin_id")]
    public long SkinId { get; set; }

    [JsonPropertyName("payment_method")]
    public string? PaymentMethod { get; set; }

    [JsonPropertyName("newsletter")]
    public bool? Newsletter { get; set; }
}

public class SkinPaymentPrepareResponseDto
{
    [JsonPropertyName("skin_id")]
    public long SkinId { get; set; }

    [JsonPropertyName("currency_id")]
    public long CurrencyId { get; set; }

    [JsonPropertyName("payment_methods")]
    public List<string>? PaymentMethods { get; set; }

    [JsonPropertyName("skin_purchase_pricing")]
    public SkinPurchasePricingDto? SkinPurchasePricing { get; set; }

    [JsonPropertyName("user_billing_info")]
    public UserBillingInfoDto? UserBillingInfo { get; set; }

    [JsonPropertyName("error_code")]
    public string? ErrorCode { get; set; }
}

/// <summary>Amounts in minor units, like <see cref="PurchasePricingDto"/>; FullPriceDec divides by the divisor.</summary>
public class SkinPurchasePricingDto(decimal currencyDivisor)
{
    [JsonPropertyName("currency_divisor")]
    public decimal CurrencyDivisor => currencyDivisor;

    [JsonPropertyName("full_price")]
    public int FullPrice { get; set; }

    [JsonPropertyName("item_total")]
    public int ItemTotal { get; set; }

    [JsonPropertyName("tax_total")]
    public int TaxTotal { get; set; }

    [JsonPropertyName("tax_rate")]
    public decimal TaxRate { get; set; }

    [JsonIgnore]
    public decimal FullPriceDec => FullPrice / currencyDivisor;
}
