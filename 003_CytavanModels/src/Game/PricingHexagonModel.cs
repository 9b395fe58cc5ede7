/*
 * Price display values kept as strings, with dash placeholders until they are set; MembershipId
 * defaults to 0.
 */
namespace Cytavan.Models.Game;

public class PricingHexagonModel
{
    public long MembershipId { get; set; }
    public string DurationMonths { get; set; } = "-";
    public string CurrencySymbol { get; set; } = "-";
    public string MonthlyPrice { get; set; } = "-.-";
    public string BillingCycleWording { get; set; } = "-";
    public string TotalPrice { get; set; } = "-.-";
}
