namespace Cytavan.Models.Payment;

public class SkinPriceDto
{
    public long Id { get; set; }
    public decimal Price { get; set; }
}

public class SkinsPricingOverviewDto
{
    public long CurrencyId { get; set; }
    public string CurrencySymbol { get; set; }
    public List<SkinPriceDto> SkinPrices { get; set; }
}
