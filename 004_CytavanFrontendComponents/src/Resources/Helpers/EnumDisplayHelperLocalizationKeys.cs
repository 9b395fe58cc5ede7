namespace Cytavan.FrontendComponents.Resources.Helpers
{
    /// <summary>
    /// Helper class to have the string keys in one place
    /// </summary>
    public static class EnumDisplayHelperLocalizationKeys
    {
        // Ticket States
        public const string ticket_states_all = "ticket_states_all";
        /// <summary>
        /// Each value repeats its constant name; lookups find the localized text only while the
        /// resource entry uses this exact spelling.
        /// </summary>
        public const string ticket_states_open = "ticket_states_open";
        public const string ticket_states_pending = "ticket_states_pending";
        public const string ticket_states_processing = "ticket_states_processing";
        public const string ticket_states_closed = "ticket_states_closed";
    }
}
