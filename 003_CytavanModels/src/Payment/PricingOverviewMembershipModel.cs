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
        public string DurationText { get; set; }
        public string BillingSummary { get; set; }
        public int? SavePercentage { get; set; }
        public bool IsBestValue { get; set; }
        public bool IsRecurring { get; set; }
    }
}
