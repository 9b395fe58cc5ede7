/*
 * Defines a chain of integer index slots. Notifications start where
 * MobileAppConstants.TimeAgoMaxIndex ends, game explore follows, and then each overlay sits 50
 * above the one before it.
 */
using Cytavan.Models.Constants;

namespace Cytavan.Client.Data.Contracts.Constants
{
    public class UiIndexConstants
    {
        public const int NotificationStartIndex = MobileAppConstants.TimeAgoMaxIndex;

        public const int GameExploreStartIndex = NotificationStartIndex + MobileAppConstants.NotificationMaxIndex;
        /// <summary>
        /// The game-explore block is also sized by NotificationMaxIndex.
        /// </summary>
        public const int OverlayStartIndex = GameExploreStartIndex + MobileAppConstants.NotificationMaxIndex;

        /// <summary>
        /// Each overlay index is derived from the previous one, so inserting an entry shifts every
        /// later one by 50. GameRequestInfoOverlayIndex ends up 600 above OverlayStartIndex.
        /// </summary>
        public const int ChatMessageOverlayIndex = OverlayStartIndex + 50;
        public const int AccomplishmentOverlayIndex = ChatMessageOverlayIndex + 50;
        public const int AddToNotificationFilterIndex = AccomplishmentOverlayIndex + 50;
        public const int WarningOverlayIndex = AddToNotificationFilterIndex + 50;
        public const int ChangeStatusIndex = WarningOverlayIndex + 50;
        public const int BanOverlayIndex = ChangeStatusIndex + 50;
        public const int OpenMessageIndex = BanOverlayIndex + 50;
        public const int UserReportOverlayIndex = OpenMessageIndex + 50;
        public const int SetBalanceIndex = UserReportOverlayIndex + 50;
        public const int SelcetUserIndex = SetBalanceIndex + 50;
        public const int UpdateDailyTargetIndex = SelcetUserIndex + 50;
        public const int GameRequestInfoOverlayIndex = UpdateDailyTargetIndex + 50;
    }
}
