/*
 * Holds the request paths of the API clients as string constants, which CytavanApiClientBase
 * appends to its normalized base URL. Paths with an {id} placeholder are filled by the base
 * class's Route helper, which escapes the value before inserting it. Query parameters are not part
 * of these strings; Query appends them at call time. Several paths serve more than one HTTP
 * method, and the client method picks the verb.
 */
namespace Cytavan.Client.Data;

/// <summary>
/// Paths of the backend API, relative to GlobalConfigs.BaseApiUri. The stand-in server maps the same table.
/// </summary>
internal static class ApiRoutes
{
    /// <summary>
    /// Used with HEAD, so only status and headers come back; an includeIdentifiers flag is appended
    /// by Query when given.
    /// </summary>
    public const string Status = "api/v1/status";
    public const string Hardware = "api/v1/hardware";
    public const string Countries = "api/v1/country";
    public const string Genders = "api/v1/gender";
    public const string Languages = "api/v1/language";
    public const string Banners = "api/v1/banners";
    public const string SyncData = "api/v1/sync/data";
    /// <summary>
    /// The same path takes a PUT to upload the profile and a DELETE to remove it, with no id in
    /// either.
    /// </summary>
    public const string UserProfile = "api/v1/sync/user-profile";
    public const string UserProfileDownload = "api/v1/sync/user-profile/{id}";
    public const string GameStatistics = "api/v1/statistics/games";
    public const string GuideDetails = "api/v1/game/guides/{id}";
    /// <summary>
    /// The {id} here is a game version id, not a game id.
    /// </summary>
    public const string GameVersionCheats = "api/v1/game/versions/{id}/cheats";
    public const string Survey = "api/v1/surveys/{id}";

    /// <summary>
    /// One path for three verbs: GET reads the user, PUT edits it and DELETE removes the account.
    /// </summary>
    public const string User = "api/v1/user";
    public const string UserLogin = "api/v1/user/login";
    /// <summary>
    /// Its placeholder is {scheme}, not {id}, so Route leaves it untouched.
    /// </summary>
    public const string UserLoginExternal = "api/v1/user/login/external/{scheme}";
    public const string UserRegister = "api/v1/user/register";
    public const string UserEmailExists = "api/v1/user/exists/email";
    public const string UserUsernameExists = "api/v1/user/exists/username";
    public const string UserPasswordReset = "api/v1/user/password/reset";
    public const string UserVerificationEmail = "api/v1/user/email/verification";
    public const string UserPremium = "api/v1/user/premium";
    /// <summary>
    /// The {id} takes an invoice reference string, escaped by Route, so a reference with spaces or
    /// slashes stays one path segment.
    /// </summary>
    public const string UserInvoice = "api/v1/user/invoices/{id}";
    public const string UserSubscriptionCancel = "api/v1/user/subscription/cancel";
    /// <summary>
    /// The {id} is the voucher code itself, escaped by Route.
    /// </summary>
    public const string UserVoucher = "api/v1/user/vouchers/{id}";
    public const string UserFreeTrialNotified = "api/v1/user/free-trial/notified";
    public const string UserAchievements = "api/v1/user/achievements";
    public const string UserAchievementsNotified = "api/v1/user/achievements/notified";
    public const string UserAchievementSelect = "api/v1/user/achievements/{id}/select";
    public const string UserAchievementUnlock = "api/v1/user/achievements/unlock";
    public const string UserNotifications = "api/v1/user/notifications";
    public const string UserAvatar = "api/v1/user/avatars/{id}";
    public const string InvoiceFile = "api/v1/invoices/{id}";

    public const string PaymentPricing = "api/v1/payment/pricing";
    public const string PaymentPrepare = "api/v1/payment/prepare";
    public const string PaymentUpdate = "api/v1/payment/update";
    public const string PaymentSetup = "api/v1/payment/setup";
    public const string PaymentVerify = "api/v1/payment/verify";
    /// <summary>
    /// Skin purchases sit under the payment prefix but have their own pricing, prepare, update and
    /// setup paths.
    /// </summary>
    public const string SkinPricing = "api/v1/payment/skins";
    /// <summary>
    /// Prepare takes the skin id in the path, while update and setup below carry their data in a
    /// body.
    /// </summary>
    public const string SkinPaymentPrepare = "api/v1/payment/skins/{id}/prepare";
    public const string SkinPaymentUpdate = "api/v1/payment/skins/update";
    public const string SkinPaymentSetup = "api/v1/payment/skins/setup";

    public const string Forum = "api/v1/forum";
    public const string ForumCategory = "api/v1/forum/categories/{id}";
    public const string ForumThreads = "api/v1/forum/threads";
    public const string ForumThread = "api/v1/forum/threads/{id}";
    /// <summary>
    /// Posts of a thread hang under the thread's id, while editing or voting on one post uses the
    /// post's own id below.
    /// </summary>
    public const string ForumThreadPosts = "api/v1/forum/threads/{id}/posts";
    public const string ForumPost = "api/v1/forum/posts/{id}";
    public const string ForumPostVote = "api/v1/forum/posts/{id}/vote";
    public const string ForumSearch = "api/v1/forum/search";

    public const string GameRequests = "api/v1/game-requests";
    public const string GameRequest = "api/v1/game-requests/{id}";
    /// <summary>
    /// Casting a vote uses this fixed path with a body; removing a vote uses the path with the
    /// request id below and DELETE.
    /// </summary>
    public const string GameRequestVote = "api/v1/game-requests/vote";
    public const string GameRequestVoteRemove = "api/v1/game-requests/{id}/vote";
    /// <summary>
    /// The {id} here is a game id whose platform requests are listed.
    /// </summary>
    public const string GamePlatformRequests = "api/v1/game-platform-requests/{id}";
    public const string GamePlatformRequestVote = "api/v1/game-platform-requests/vote";
    public const string GamePlatformRequestVoteRemove = "api/v1/game-platform-requests/{id}/vote";

    /// <summary>
    /// GET lists the user's tickets and POST creates one on this same path.
    /// </summary>
    public const string Tickets = "api/v1/tickets";
    public const string Ticket = "api/v1/tickets/{id}";
    public const string TicketAnswers = "api/v1/tickets/{id}/answers";
    /// <summary>
    /// Attachments are addressed by their own id, independent of the ticket id.
    /// </summary>
    public const string TicketAttachment = "api/v1/tickets/attachments/{id}";
}
