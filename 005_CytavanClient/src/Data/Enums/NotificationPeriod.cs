/*
 * Notification periods Sticky, Today, ThisWeek and ThisMonth, valued 0 to 3 in order.
 */
namespace Cytavan.Client.Data.Enums;

public enum NotificationPeriod
{
    Sticky,
    Today,
    ThisWeek,
    ThisMonth,
}
