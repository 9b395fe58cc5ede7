/*
 * Pairs a notification period with the notifications grouped under it; the list starts empty, so
 * items can be added at once.
 */
using Cytavan.Client.Data.Enums;
using Cytavan.Models.Notifications;

namespace Cytavan.Client.Data.Objects
{
    public class NotificationGroupModel
    {
        public NotificationGroupModel()
        {
            Notifications = new List<NotificationDto>();
        }

        public NotificationPeriod NotificationPeriod { get; set; }
        public List<NotificationDto> Notifications { get; set; }
    }
}
