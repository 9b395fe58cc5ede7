/*
 * Gathers a user's premium account view for System.Text.Json, mapping snake_case JSON names onto
 * the active membership, regular and microtransaction invoices, vouchers and free trial.
 */
using Cytavan.Models.FreeTrials;
using Cytavan.Models.Payment;
using Cytavan.Models.Vouchers;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytavan.Models.User
{
    public class PremiumOverviewDto
    {
        [JsonPropertyName("active_membership")]
        public ActiveMembershipDto ActiveMembership { get; set; }

        [JsonPropertyName("invoices")]
        public List<InvoiceDto> Invoices { get; set; }

        /// <summary>
        /// Uses the same InvoiceDto type as Invoices and is kept apart only by its JSON name; both
        /// lists stay null when their key is missing.
        /// </summary>
        [JsonPropertyName("microtransaction_invoices")]
        public List<InvoiceDto> MicrotransactionInvoices { get; set; }

        [JsonPropertyName("vouchers")]
        public List<VoucherDto> Vouchers { get; set; }

        [JsonPropertyName("free_trial")]
        public FreeTrialDto FreeTrial { get; set; }
    }
}
