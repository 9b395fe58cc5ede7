using System.Collections.Generic;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Helpers
{
    public static class TicketTypesIconsHelper
    {
        private static readonly Dictionary<TicketTypes, string> _ticketIconByType =
            new()
            {
                [TicketTypes.GameIssue] = "game-icon",
                [TicketTypes.PaymentIssue] = "payment-icon",
                [TicketTypes.WebsiteIssue] = "website-icon",
                [TicketTypes.ClientIssue] = "client-icon",
            };

        /// <summary>
        /// Throws KeyNotFoundException for any ticket type missing from the map, so add an entry
        /// when the enum grows.
        /// </summary>
        public static string GetTicketIcon(TicketTypes ticketType) => _ticketIconByType[ticketType];
    }
}
