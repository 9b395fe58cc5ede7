namespace Cytavan.Client.Data.Constants;

public static class NotificationConstants
{
    /// <summary>Id of the voucher notice the client makes itself; server notifications have positive ids.</summary>
    public const long RuntimeVoucherNotificationId = -1;

    /// <summary>Methods of the notification hub.</summary>
    public static class Methods
    {
        public const string GetNotifications = "GetNotifications";
    }
}
