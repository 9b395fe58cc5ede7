namespace OverlayConnectivity.Constants
{
    /// <summary>
    /// Each value is the first byte of a packet in either direction on the pipes, so renumbering
    /// one changes what the other end reads it as.
    /// </summary>
    public static class ResponseCodes
    {
        /// <summary>
        /// Used for requesting game list
        /// </summary>
        public const byte CLIENT_GAME_LIST = 1;

        /// <summary>
        /// Game status update
        /// </summary>
        public const byte GAME_STATUS_UPDATE = 2;

        /// <summary>
        /// Game activation notice
        /// </summary>
        public const byte CLIENT_GAME_ACTIVATED = 3;

        /// <summary>
        /// Cheat status update
        /// </summary>
        public const byte CHEAT_STATUS_UPDATE = 4;

        /// <summary>
        /// Deactivate all
        /// </summary>
        public const byte DEACTIVATE_ALL = 5;

        /// <summary>
        /// Cheat value update
        /// </summary>
        public const byte CHEAT_VALUE_UPDATE = 6;

        /// <summary>
        /// Send this to overlay to make it disconnect
        /// </summary>
        public const byte DISCONNECT = 7;
    }
}
