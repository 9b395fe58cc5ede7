using System.Text.RegularExpressions;

namespace Cytavan.Models.Constants
{
    public static class GameRequestConstants
    {
        public const int SingleVoteAmount = 1;
        public const int DoubleVoteAmount = 2;
        public const int MaximumGameRequestPoints = 3;
        public const int MaximumVoteRefundMinutes = 60;

        /// <summary>No maintenance break is planned: both bounds lie in the past.</summary>
        public static readonly DateTime MaintenanceBreakStartTime = DateTime.MinValue;
        public static readonly DateTime MaintenanceBreakEndTime = DateTime.MinValue;

        public static readonly Regex LinkInputRegex = new(@"^https?://[^\s/$.?#].[^\s]*$", RegexOptions.IgnoreCase);
    }
}
