/*
 * Stores prices as integer minor units together with a divisor that turns them into decimal
 * amounts. The divisor is fixed in the constructor and also serialized. Each *Dec property divides
 * its int by it, and PriceToPay sums ItemTotal and TaxTotal without being serialized.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class PurchasePricingDto
{
    private readonly decimal _currencyDivisor;

    /// <summary>
    /// A divisor of 0 makes every *Dec getter throw DivideByZeroException.
    /// </summary>
    public PurchasePricingDto(decimal currencyDivisor)
    {
        _currencyDivisor = currencyDivisor;
    }

    [JsonPropertyName("currency_divisor")]
    public decimal CurrencyDivisor => _currencyDivisor;

    [JsonPropertyName("original_price")]
    public int OriginalPrice { get; set; }

    /// <summary>
    /// Example: ItemTotal 1000 and TaxTotal 190 give 1190, and with a divisor of 100, PriceToPayDec
    /// is 11.90.
    /// </summary>
    [JsonIgnore]
    public int PriceToPay => ItemTotal + TaxTotal;

    [JsonPropertyName("discount")]
    public int Discount { get; set; }

    [JsonPropertyName("item_total")]
    public int ItemTotal { get; set; }

    [JsonPropertyName("tax_total")]
    public int TaxTotal { get; set; }

    [JsonPropertyName("tax_rate")]
    public decimal TaxRate { get; set; }

    [JsonPropertyName("monthly_price")]
    public int MonthlyPrice { get; set; }

    [JsonIgnore]
    public decimal OriginalPriceDec => OriginalPrice / _currencyDivisor;

    /// <summary>
    /// Sums the parts after dividing them, which equals PriceToPay divided by the divisor.
    /// </summary>
    [JsonIgnore]
    public decimal PriceToPayDec => ItemTotalDec + TaxTotalDec;

    [JsonIgnore]
    public decimal DiscountDec => Discount / _currencyDivisor;

    [JsonIgnore]
    public decimal ItemTotalDec => ItemTotal / _currencyDivisor;

    [JsonIgnore]
    public decimal TaxTotalDec => TaxTotal / _currencyDivisor;

    [JsonIgnore]
    public decimal MonthlyPriceDec => MonthlyPrice / _currencyDivisor;
}
