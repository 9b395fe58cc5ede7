/*
 * Collects the fixed category, action and name strings for Matomo events, so each tracked event
 * uses the same labels wherever it is raised. These match the three string parameters of
 * MatomoProviderJs.TrackEvent: a category groups events, an action says what the user did, and an
 * optional name adds detail. Most names are lowercase hyphenated slugs, a few are in title case,
 * and one is built at run time from the search text. These strings are the labels that appear in
 * reports, so editing a value changes which events group together there.
 */
using System;

namespace Cytavan.Client.Data.Constants;

class MatomoEventConstants
{
    // Event Category
    public static readonly string EventCategoryGeneral = "General";
    /// <summary>
    /// Categories are the first argument of TrackEvent. Each value here is a human-readable label
    /// with spaces, not a slug.
    /// </summary>
    public static readonly string EventCategoryMyAccount = "My Account";
    public static readonly string EventCategoryForum = "Forum";
    public static readonly string EventCategoryGameDetails = "Game Details";
    public static readonly string EventCategorySupport = "Support";
    public static readonly string EventCategoryCompanionApps = "Companion Apps";
    public static readonly string EventCategoryGameSearch = "Game Search";
    public static readonly string EventCategoryApplicationSettings = "Application Settings";
    public static readonly string EventCategorySurveys = "Surveys";
    public static readonly string EventCategoryCustomContent = "Custom Content";

    // Event Action
    public static readonly string EventActionSyncGames = "Synchronize installed games";
    /// <summary>
    /// Actions come next and are split into themed blocks by blank lines: general and interface
    /// actions, search, account and subscription, forum, support, game details, companion apps,
    /// surveys and custom content.
    /// </summary>
    public static readonly string EventActionUserLogout = "User Logout";
    public static readonly string EventActionFavoriteGame = "Favorite Game";
    public static readonly string EventActionUnfavoriteGame = "Unfavorite Game";
    public static readonly string EventActionClickPrivacyLink = "User clicked on Privacy Link";
    /// <summary>
    /// DEP has two separate actions, so the direction of the toggle is carried by the action itself
    /// rather than by an event name.
    /// </summary>
    public static readonly string EventActionActivateDEPSetting = "Activate DEP Setting";
    public static readonly string EventActionDeactivateDEPSetting = "Deactivate DEP Setting";
    public static readonly string EventActionClickFreeGameBanner = "Free game banner clicked";
    public static readonly string EventActionClickNotificationsButton = "Notification Button Clicked";
    /// <summary>
    /// Drawer and content-size clicks use one action per button. The direction is told apart by the
    /// paired names below: drawer-opened and drawer-closed, and the collapsed and expanded
    /// content-size names.
    /// </summary>
    public static readonly string EventActionClickDrawerButton = "Drawer Button Clicked";
    public static readonly string EventActionClickGameDetailsContentSizeButton = "Game Details Content Size Button Clicked";
    public static readonly string EventActionChangeInterfaceSetting = "Change interface setting";

    /// <summary>
    /// The only action in the game-search block, on its own between the general and account
    /// actions.
    /// </summary>
    public static readonly string EventActionGameSearch = "Searched Game";

    /// <summary>
    /// Account and subscription actions. Sign-up also has a matching slug name,
    /// registration-completed, among the names below.
    /// </summary>
    public static readonly string EventActionSaveClick = "Save Click";
    public static readonly string EventActionCancelSubscription = "Cancel Subscription";
    public static readonly string EventActionRedeemVoucher = "Redeem Voucher";
    public static readonly string EventActionSubscribeNewsletter = "Subscribe to Newsletter";
    public static readonly string EventActionUnsubscribeNewsletter = "Unsubscribe from Newsletter";
    public static readonly string EventActionSignUp = "Sign Up";
    public static readonly string EventActionExplorePremium = "Explore Premium";

    /// <summary>
    /// Forum actions. Forum Search can be paired with the run-time name built by
    /// EventNameGetForumSearch.
    /// </summary>
    public static readonly string EventActionCreatedThread = "Created Thread";
    public static readonly string EventActionCreatedPost = "Created Post";
    public static readonly string EventActionForumSearch = "Forum Search";

    /// <summary>
    /// Support-ticket actions: filtering, commenting and file uploads.
    /// </summary>
    public static readonly string EventActionFilterTickets = "Filter Support Tickets";
    public static readonly string EventActionCommentSupportTicket = "Comment Support Ticket";
    public static readonly string EventActionUploadFiles = "Uploaded Files in Support Ticket";

    /// <summary>
    /// Game-details actions. Start/end and favorite/unfavorite are pairs in which each side is its
    /// own action string, not one action with a name.
    /// </summary>
    public static readonly string EventActionReadImportantHint = "Read Important Hint";
    public static readonly string EventActionReadCheatDescription = "Read Cheat Description";
    public static readonly string EventActionStartGame = "Start Game";
    public static readonly string EventActionEndGame = "End Game";
    public static readonly string EventActionFavoriteCheat = "Favorite Cheat";
    public static readonly string EventActionUnfavoriteCheat = "Unfavorite Cheat";
    public static readonly string EventActionChangeCustomValue = "Change Custom Value";
    public static readonly string EventActionMiniTutorialDisplayed = "Mini Tutorial Displayed";
    public static readonly string EventActionMiniTutorialCompleted = "Mini Tutorial Completed";

    /// <summary>
    /// Companion-app actions, covering the overlay, device connection and disconnecting every
    /// device at once.
    /// </summary>
    public static readonly string EventActionOpenCompanionAppOverlay = "Open Companion Overlay";
    public static readonly string EventActionDisconnectAllDevices = "Disconnected all Devices";
    public static readonly string EventActionConnectMobileApp = "Connect Mobile App";
    public static readonly string EventActionConnectGamebarOverlay = "Connect Gamebar Overlay";

    /// <summary>
    /// Survey actions mark display and completion as separate events, so the two can be counted
    /// apart.
    /// </summary>
    public static readonly string EventActionSurveyDisplayed = "Survey Displayed";
    public static readonly string EventActionSurveyCompleted = "Survey Completed";

    /// <summary>
    /// Custom-content actions: content becoming visible, a banner click and viewing a guide.
    /// </summary>
    public static readonly string EventActionCustomContentVisible = "Custom Content Visible";
    public static readonly string EventActionBannerClicked = "Banner Clicked";
    public static readonly string EventActionViewingGuide = "Viewing Guide";

    // Event Name
    public static string EventNameGetForumSearch(string searchValue) => $"Forum Search for {searchValue}";
    /// <summary>
    /// Apart from the forum-search name, which embeds the raw search text, the names from here on
    /// are fixed strings.
    /// </summary>
    public static readonly string EventNameSignUp = "registration-completed";
    public static readonly string EventNameManageMembershipClicked = "manage-membership-clicked";
    public static readonly string EventNameChangePlanClicked = "change-plan-clicked";
    public static readonly string EventNameGameDetailsContentSizeCollapsed = "game-details-content-size-collapsed";
    public static readonly string EventNameGameDetailsContentSizeExpanded = "game-details-content-size-expanded";
    public static readonly string EventNameDrawerButtonOpen = "drawer-opened";
    public static readonly string EventNameDrawerButtonClose = "drawer-closed";
    public static readonly string EventNameBlockerGetPremiumClicked = "blocker-get-premium-clicked";
    /// <summary>
    /// Title case with spaces, unlike the slug-style names around it. The string is sent exactly as
    /// written, so its casing is what appears.
    /// </summary>
    public static readonly string EventNameGuideBlockerScreenDisplayed = "Guide Blocker Screen Displayed";
    public static readonly string EventNameGuideChapterSwitched = "guide-chapter-switched";
    public static readonly string EventNameTopGetPremiumClicked = "top-get-premium-clicked";
    /// <summary>
    /// Also title case, like the guide blocker name above.
    /// </summary>
    public static readonly string EventNameGuidesVisible = "Guides Visible";
    /// <summary>
    /// Ends in a hyphen, so it reads as a prefix to be joined with a further part rather than as a
    /// complete name.
    /// </summary>
    public static readonly string EventNameBannerPrefix = "banner-";
}
