/*
 * Maps each ticket type to a fixed icon name through a static table built once and shared by all
 * callers.
 */
using System.Collections.Generic;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Helpers
{
    public static class TicketTypesIconsHelper
    {
        private static readonly Dictionary<TicketTypes, string> _ticketIconByType =
            new()
            {
                [TicketTypes.Game] = "game-icon",
                [TicketTypes.Payment] = "payment-icon",
                [TicketTypes.Website] = "website-icon",
                [TicketTypes.Client] = "client-icon",
            };

        /// <summary>
        /// Any TicketTypes value without an entry in the table makes the indexer throw
        /// KeyNotFoundException instead of returning null.
        /// </summary>
        public static string GetTicketIcon(TicketTypes ticketType) => _ticketIconByType[ticketType];
    }
}
