namespace Cytavan.Models.Payment
{
    public class PricingOverviewMembershipModel
    {
        public long MembershipId { get; set; }
        public string CurrencySymbol { get; set; }
        public string MonthlyPrice { get; set; }
        public string TotalPrice { get; set; }
        public string DurationDays { get; set; }
        public string BillingCycleWording { get; set; }
    }
}
