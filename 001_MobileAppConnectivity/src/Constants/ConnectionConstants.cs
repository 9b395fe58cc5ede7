namespace MobileAppConnectivity.Constants
{
    public static class ConnectionConstants
    {
        /// <summary>
        /// Text (UTF-16) of the companion app's UDP broadcast
        /// </summary>
        public const string BROADCAST_IDENTIFIER = "CytavanCompanionApp";

        /// <summary>
        /// Waits of 200 ms for the user to confirm a verification code (one minute)
        /// </summary>
        public const int VERIFICATION_TIMEOUT = 300;
    }
}
