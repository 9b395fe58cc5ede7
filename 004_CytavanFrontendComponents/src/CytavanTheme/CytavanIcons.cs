/*
 * Holds the theme's icons as compile-time string constants in two forms: paths or URLs of image
 * files, and complete inline SVG documents. The class has no methods or state, so code that reads
 * a constant must know which form it gets: a path has to be used as an image source, while SVG
 * markup has to be written into the page as is. Several SVG strings carry their own style blocks
 * or refer to CSS classes, so their colours can depend on other icons on the same page.
 */
namespace Cytavan.FrontendComponents.CytavanTheme
{
    /// <summary>
    /// Every member is a C# const, so its value is copied into each assembly that uses it at
    /// compile time. A changed icon reaches other projects only after they are rebuilt.
    /// </summary>
    public static class CytavanIcons
    {
        // Icons
        public const string DownloadIcon = "images/icons/download-icon.svg?v=2";
        /// <summary>
        /// The \r\n and \t escapes become real line breaks and tabs in the emitted markup; SVG
        /// treats them as whitespace. Neither the polygon nor the path has a fill or class, so they
        /// take the inherited CSS fill, which is black when no rule applies.
        /// </summary>
        public const string PlayIcon = "<svg version=\"1.1\" id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\r\n\t viewBox=\"0 0 192 192\" xml:space=\"preserve\">\r\n<g>\r\n\t<polygon points=\"23.2,8.3 23.2,183.4 164.6,93.2 \t\"/>\r\n\t<path d=\"M18.5,192V0l155.1,93L18.5,192L18.5,192z M27.9,16.6v158.1l127.7-81.5C155.6,93.3,27.9,16.6,27.9,16.6z\"/>\r\n</g>\r\n</svg>\r\n";
        public const string PremiumCrownIcon = "images/icons/premium-crown-icon.svg?v=1";
        /// <summary>
        /// The path points into the login subfolder, unlike most entries here.
        /// </summary>
        public const string DropdownArrow = "images/icons/login/dropdown-arrow-icon.svg?v=1";
        /// <summary>
        /// The embedded style block sets cls-1 to white. A style element inside inline SVG applies
        /// to the whole HTML document, so this rule can also colour other inline icons on the same
        /// page that use cls-1.
        /// </summary>
        public const string ListCheckIcon = "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"m91.37,132.74l-42.2-38.36c-5.24-4.76-5.62-12.86-.86-18.1,4.76-5.24,12.86-5.62,18.1-.86l24.12,21.93,39.59-39.6c5-5,13.12-5,18.12,0,5,5,5,13.12,0,18.12l-56.87,56.87Z\"/></svg>";

        /// <summary>
        /// Defines st0 with a fixed grey fill in its own style block. ForumCalenderIcon defines st0
        /// with the same colour, so the two icons do not conflict when both appear on one page.
        /// </summary>
        public const string LogoutIconSvgCode = "<svg version=\"1.1\" id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\r\n\t viewBox=\"0 0 192 192\" style=\"enable-background:new 0 0 192 192;\" xml:space=\"preserve\">\r\n<style type=\"text/css\">\r\n\t.st0{fill:#5F6B87;}\r\n</style>\r\n<path class=\"st0\" d=\"M139.7,31.5H52.3c-3.8,0-6.8,3-6.8,6.8v115.4c0,3.8,3,6.8,6.8,6.8h87.4c3.8,0,6.8-3.1,6.8-6.8V38.3\r\n\tC146.5,34.6,143.5,31.5,139.7,31.5L139.7,31.5z M125.5,105.5h-41v22L47,96.5l37.5-31v21h41V105.5z\"/>\r\n</svg>";

        /// <summary>
        /// Uses class cls-1 but defines no rule for it. Its fill therefore comes from whatever
        /// cls-1 rule is on the page, for example the white one embedded in ListCheckIcon, or from
        /// inherited CSS when there is none.
        /// </summary>
        public const string MyAccountIconSvgCode = "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><path class=\"cls-1\" d=\"M96,32c-35.29,0-64,28.71-64,64s28.71,64,64,64,64-28.71,64-64S131.29,32,96,32Zm-34.24,109.54c.39-2.07,1.98-9.2,6.29-16.17,6.57-10.61,16.18-15.92,28.62-15.78,12.73,.15,22.42,5.54,28.78,16.03,3.77,6.22,5.27,12.52,5.76,15.15-9.7,7.65-21.93,12.23-35.22,12.23s-24.7-4.27-34.24-11.46Zm34.24-40.21c-9.42,0-17.09-7.67-17.09-17.09s7.67-17.09,17.09-17.09,17.09,7.67,17.09,17.09-7.67,17.09-17.09,17.09Zm41.11,34.1c-2.51-8.93-9.56-25.56-27.94-31.04,6.57-4.31,10.91-11.73,10.91-20.15,0-13.28-10.81-24.09-24.09-24.09s-24.09,10.81-24.09,24.09c0,8.55,4.49,16.07,11.22,20.35-17.95,5.88-24.93,23.3-27.32,31.8-10.38-10.33-16.82-24.62-16.82-40.39,0-31.43,25.57-57,57-57s57,25.57,57,57c0,15.29-6.06,29.18-15.89,39.42Z\"/></svg>";

        /// <summary>
        /// Begins with an XML declaration, and that declaration is emitted along with the markup
        /// when the string is placed inline. Like MyAccountIconSvgCode, it refers to cls-1 without
        /// defining it.
        /// </summary>
        public const string HexagonBulletSvgCode = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><polygon class=\"cls-1\" points=\"179.31 144 96.17 192 13.03 144 13.03 48 96.17 0 179.31 48 179.31 144\"/></svg>";

        // Icon for about us page
        public const string AboutUsCalendarIcon =
            "<svg version=\"1.1\" id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\r\n\t viewBox=\"0 0 192 192\" style=\"enable-background:new 0 0 192 192;\" xml:space=\"preserve\">\r\n<g>\r\n\t<path d=\"M153.1,49.2h-24.4V28.7h-13v20.5H74.5V27.8h-13v21.5H38.9c-4.7,0-8.5,3.8-8.5,8.5v97.9c0,4.7,3.8,8.5,8.5,8.5\r\n\t\th114.1c4.7,0,8.5-3.8,8.5-8.5V57.8C161.6,53.1,157.8,49.2,153.1,49.2L153.1,49.2z M61.5,60.2v8.5h13v-8.5h41.2v9.5h13v-9.5h21.9\r\n\t\tv26.9H41.4V60.2H61.5z M41.4,153.2V99.2h109.2v54.1C150.6,153.2,41.4,153.2,41.4,153.2z\"/>\r\n\t<rect x=\"57.5\" y=\"113.8\" class=\"st0\" width=\"14\" height=\"14\"/>\r\n\t<rect x=\"89.5\" y=\"113.8\" width=\"14\" height=\"14\"/>\r\n\t<rect x=\"121.5\" y=\"113.8\" width=\"14\" height=\"14\"/>\r\n</g>\r\n</svg>";

        /// <summary>
        /// The only entry that points to a raster image, a .webp file, rather than SVG.
        /// </summary>
        public const string CloseOverlayIcon = "images/icons/close-overlay-icon.webp?v=1";

        /// <summary>
        /// Lives in the forum subfolder and carries the same version-suffix form as the other file
        /// paths.
        /// </summary>
        public const string GameThreadsIcon = "images/icons/forum/game-threads-icon.svg?v=1";

        // MyAccount page
        public const string PersonalInfoIcon =
            "<svg id=\"Layer_4\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"M96,44.72c-28.32,0-51.28,22.96-51.28,51.28s22.96,51.28,51.28,51.28,51.28-22.96,51.28-51.28-22.96-51.28-51.28-51.28Zm-.08,83.57c-22.8,0-31.34-18.89-32.66-28.88l11.21-1.52c.28,1.95,3.25,19.08,21.45,19.08,7.76,0,13.47-3.17,17.45-9.68,3.23-5.28,3.99-10.79,4-10.85l11.23,1.43c-1.32,10.52-9.83,30.42-32.67,30.42Z\"/></svg>";

        /// <summary>
        /// Both paths use the embedded white cls-1 rule, so the two shapes always render in one
        /// colour.
        /// </summary>
        public const string BillingInfoIcon =
            "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"M148.24,54.08H43.76c-3.06,0-5.55,2.34-5.55,5.24v16.74h115.58v-16.74c0-2.89-2.48-5.24-5.55-5.24Z\"/><path class=\"cls-1\" d=\"M38.21,132.68c0,2.89,2.48,5.24,5.55,5.24h104.48c3.06,0,5.55-2.34,5.55-5.24v-43.6H38.21v43.6Zm73.31-20h30.19v14.65h-30.19v-14.65Z\"/></svg>";

        /// <summary>
        /// The crown polygon is filled white through the embedded cls-1 rule.
        /// </summary>
        public const string MyAccountPremiumIcon =
            "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><polygon class=\"cls-1\" points=\"35.67 62.73 49.05 136 143.09 136 156.33 62.73 119.5 96.55 95.99 56 72.31 96 35.67 62.73\"/></svg>";

        /// <summary>
        /// Same layout as the other My Account icons: a 192 by 192 viewBox and a white cls-1 fill
        /// declared inside the string.
        /// </summary>
        public const string VoucherRedemptionIcon =
            "<svg id=\"Layer_4\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"M150.85,78.09v-23.73c0-2.61-2.12-4.73-4.73-4.73H45.88c-2.61,0-4.73,2.12-4.73,4.73v23.86c9.15,.57,16.4,8.5,16.4,18.23s-7.25,17.65-16.4,18.23v22.97c0,2.61,2.12,4.73,4.73,4.73h100.23c2.61,0,4.73-2.12,4.73-4.73v-23.01c-9.51-.16-17.18-8.27-17.18-18.27s7.67-18.11,17.18-18.27Zm-34.34,32.18h-41.03v-10.87h41.03v10.87Zm0-17.67h-41.03v-10.87h41.03v10.87Z\"/></svg>";

        /// <summary>
        /// The shape is drawn as a single path with a white cls-1 fill, so it is recoloured only by
        /// CSS that overrides cls-1.
        /// </summary>
        public const string ContactAndPreferencesIcon =
            "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"M158.87,104.73v-18.96l-13.97-2c-1-6.99-4.99-12.97-4.99-12.97l7.98-11.98-13.97-13.97-12.97,7.98c-5.99-4.99-12.48-5.49-12.48-5.49l-3.99-13.97h-16.97l-4.49,15.47c-5.99,1-11.98,4.99-11.98,4.99l-12.97-8.98-13.97,13.97,8.98,11.98c-2.99,3.99-4.99,12.97-4.99,12.97l-14.97,3.99v18.96l14.97,2c2,5.99,5.99,12.97,5.99,12.97l-9.98,11.98,13.97,13.97,13.97-8.98c5.99,3.99,11.98,4.99,11.98,4.99l3.99,14.97h16.97l2.99-13.97c5.99,0,13.97-4.99,13.97-4.99l11.98,7.98,13.97-13.97-7.98-11.98c3.99-5.99,4.99-12.97,4.99-12.97l13.97-3.99Zm-62.87,13.72c-12.4,0-22.46-10.05-22.46-22.46s10.05-22.46,22.46-22.46,22.46,10.05,22.46,22.46-10.05,22.46-22.46,22.46Z\"/></svg>";

        /// <summary>
        /// Starts with an XML declaration and refers to cls-1 without defining it. Its circle,
        /// square and question-mark paths all take their colour from the page context.
        /// </summary>
        public const string HelpIconSvgCode = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><path class=\"cls-1\" d=\"M96,32c-35.29,0-64,28.71-64,64s28.71,64,64,64,64-28.71,64-64S131.29,32,96,32Zm0,121c-31.43,0-57-25.57-57-57s25.57-57,57-57,57,25.57,57,57-25.57,57-57,57Z\"/><rect class=\"cls-1\" x=\"89.67\" y=\"116\" width=\"11.8\" height=\"11.8\"/><path class=\"cls-1\" d=\"M111.47,70.92c-4-3.54-9.39-5.31-16.17-5.31s-11.64,1.75-15.6,5.25c-3.96,3.5-6.1,7.76-6.4,12.77l10.83,1.34c.76-3.5,2.14-6.1,4.16-7.81,2.02-1.71,4.52-2.56,7.52-2.56s5.58,.82,7.41,2.46c1.83,1.64,2.75,3.6,2.75,5.9,0,1.65-.52,3.16-1.55,4.54-.67,.87-2.73,2.7-6.17,5.5s-5.74,5.32-6.89,7.56c-1.15,2.24-1.72,5.1-1.72,8.57,0,.34,.01,1.27,.04,2.81h10.71c-.06-3.25,.22-5.5,.82-6.76,.6-1.26,2.15-2.93,4.64-5,4.81-4,7.96-7.17,9.43-9.49,1.47-2.32,2.2-4.79,2.2-7.39,0-4.7-2-8.82-6-12.37Z\"/></svg>";

        // Premium Crown Icons
        public const string PremiumHexagonCrownBlueIcon = "images/icons/myaccount/premium-hexagon-crown-blue-icon.svg?v=1";

        /// <summary>
        /// Paired with the blue variant above it in the same myaccount folder. Only the colour part
        /// of the file name differs.
        /// </summary>
        public const string PremiumHexagonCrownWhiteIcon = "images/icons/myaccount/premium-hexagon-crown-white-icon.svg?v=1";

        // Support Page
        public const string InvoiceDocumentIcon = "images/icons/myaccount/invoice-document-icon.svg?v=1";

        /// <summary>
        /// Kept in the support subfolder, apart from the myaccount invoice icon above it.
        /// </summary>
        public const string SupportHeadphonesIcon = "images/icons/support/headphones-icon.svg?v=1";

        // Multipurpose icons
        public const string GameStatusAvailableIcon =
            "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><path d=\"m80.54,169L4.3,102.66c-4.75-4.13-5.25-11.34-1.12-16.09,4.13-4.75,11.34-5.25,16.09-1.12l58.85,51.21L171.53,27.01c4.09-4.8,11.28-5.37,16.08-1.29,4.8,4.08,5.37,11.28,1.29,16.08l-108.36,127.2Z\"/></svg>";

        /// <summary>
        /// Uses the same calendar outline as AboutUsCalendarIcon, but defines st0 in its own style
        /// block and applies it to the outline and all three squares. The about-us version applies
        /// st0 to only one square and defines no rule for it. This string also ends with a \r\n.
        /// </summary>
        public const string ForumCalenderIcon =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><svg version=\"1.1\" id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"viewBox=\"0 0 192 192\" style=\"enable-background:new 0 0 192 192;\" xml:space=\"preserve\"><style type=\"text/css\">\t.st0{fill:#5F6B87;}</style><path class=\"st0\" d=\"M153.1,49.2h-24.4V28.7h-13v20.5H74.5V27.8h-13v21.5H38.9c-4.7,0-8.5,3.8-8.5,8.5v97.9c0,4.7,3.8,8.5,8.5,8.5\th114.1c4.7,0,8.5-3.8,8.5-8.5V57.8C161.6,53.1,157.8,49.2,153.1,49.2L153.1,49.2z M61.5,60.2v8.5h13v-8.5h41.2v9.5h13v-9.5h21.9\tv26.9H41.4V60.2H61.5z M41.4,153.2V99.2h109.2v54.1C150.6,153.2,41.4,153.2,41.4,153.2z\"/><rect x=\"57.5\" y=\"113.8\" class=\"st0\" width=\"14\" height=\"14\"/><rect x=\"89.5\" y=\"113.8\" class=\"st0\" width=\"14\" height=\"14\"/><rect x=\"121.5\" y=\"113.8\" class=\"st0\" width=\"14\" height=\"14\"/></svg>\r\n";

        /// <summary>
        /// The embedded style defines two classes: cls-1 in white for the outline and cls-2 in
        /// green for the four bars. Both rules apply document-wide once the markup is placed
        /// inline.
        /// </summary>
        public const string FileAttachmentIcon =
            "<svg id=\"Layer_4\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}.cls-2{fill:#78e037;}</style></defs><path class=\"cls-1\" d=\"m152.75,15.46h-60.54c-2.78-6.42-9.49-14.96-21.33-14.96s-18.73,8.56-21.62,14.96h-10c-9,0-16.32,7.32-16.32,16.32v143.41c0,9,7.32,16.32,16.32,16.32h113.49c9,0,16.32-7.32,16.32-16.32V31.78c0-9-7.32-16.32-16.32-16.32Zm7.77,159.73c0,4.29-3.49,7.77-7.77,7.77H39.25c-4.29,0-7.77-3.49-7.77-7.77V31.78c0-4.290,3.49-7.77,7.77-7.77l16.14-.02.91-3.05c.15-.48,3.68-11.89,14.57-11.89s14.04,11.23,14.19,11.79l.68,2.56v58.92c-.17,1.35-1.69,10.31-12.48,10.31s-12.22-7.32-12.48-9.15v-35.63h-8.55v35.89l.02.42c.58,5.89,5.71,17.02,21,17.02s20.44-11.94,21.01-18.25l.02-58.92h58.46c4.29,0,7.77,3.49,7.77,7.77v143.41Z\"/><rect class=\"cls-2\" x=\"111.55\" y=\"63.91\" width=\"28.71\" height=\"8.55\"/><rect class=\"cls-2\" x=\"111.55\" y=\"93.82\" width=\"29.91\" height=\"8.55\"/><rect class=\"cls-2\" x=\"50.54\" y=\"122.54\" width=\"92.12\" height=\"8.55\"/><rect class=\"cls-2\" x=\"49.34\" y=\"152.45\" width=\"62.21\" height=\"8.55\"/></svg>";

        /// <summary>
        /// An absolute URL to an external host, so it resolves the same way whatever the page's
        /// base path is. It has no version query string.
        /// </summary>
        public const string GamesNoSearchResultsIcon = "https://cdn.assets.example/forumcategories/2409.svg";

        /// <summary>
        /// The pencil outline is one path filled white through the embedded cls-1 rule.
        /// </summary>
        public const string PencilEditField = "<svg id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 192 192\"><defs><style>.cls-1{fill:#fff;}</style></defs><path class=\"cls-1\" d=\"M145.75,59.2l-13.58-13.58c-3.29-3.29-8.92-2.81-12.81,1.08L48.34,117.71l-4.27,30.86,29.66-5.63,70.94-70.94c3.9-3.9,4.37-9.52,1.08-12.81Zm-18.8-6.99l12.21,12.21c-.13,.31-.38,.76-.85,1.23l-9.25,9.25-12.59-12.59,9.25-9.25c.47-.47,.92-.72,1.23-.85ZM54.43,137.65l2.14-15.44,53.99-53.99,12.59,12.59-54.07,54.07-14.65,2.78Z\"/></svg>";


        /// <summary>
        /// Uses a 24 by 24 viewBox instead of the 192 by 192 used elsewhere, so its internal
        /// coordinates are on a different scale. The size it renders at is still set by the
        /// surrounding CSS. The two matrix transforms rotate two long, thin rectangles by 45
        /// degrees in opposite directions.
        /// </summary>
        public const string ClearIconSvgCode = "<svg version=\"1.1\" id=\"Layer_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\r\n\t viewBox=\"0 0 24 24\" style=\"enable-background:new 0 0 24 24;\" xml:space=\"preserve\">\r\n<rect x=\"11.4\" y=\"-4.3\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -5.0049 12.0016)\" width=\"1.1\" height=\"32.7\"/>\r\n<rect x=\"11.4\" y=\"-4.3\" transform=\"matrix(-0.7071 -0.7071 0.7071 -0.7071 12.0088 29.0879)\" width=\"1.2\" height=\"32.7\"/>\r\n</svg>";

        /// <summary>
        /// Kept in the multipurpose folder, together with PremiumHexagonIcon.
        /// </summary>
        public const string MyAccountLeftArrowIcon = "images/icons/multipurpose/arrow-back.svg?v=1";

        /// <summary>
        /// This path has no version query string, unlike most file entries.
        /// </summary>
        public const string ScrollToTopArrow = "images/icons/scroll-top-icon.svg";

        /// <summary>
        /// The three how-to icons are numbered hexagon files in the gamedetails folder, and none
        /// has a version suffix.
        /// </summary>
        public const string HowToDownloadIcon = "images/gamedetails/hex_1.svg";
        public const string HowToAccountIcon = "images/gamedetails/hex_2.svg";
        public const string HowToPlayIcon = "images/gamedetails/hex_3.svg";

        /// <summary>
        /// Kept in the home subfolder and versioned with ?v=1.
        /// </summary>
        public const string AchievementsTrophyIcon = "images/icons/home/achievement-trophy.svg?v=1";

        /// <summary>
        /// A separate file from PremiumCrownIcon and PremiumHexagonIcon, even though all three are
        /// premium icons.
        /// </summary>
        public const string PremiumAchievementsIcon = "images/icons/premium-achievement.svg?v=1";

        /// <summary>
        /// The last entry, stored next to the back arrow in the multipurpose folder.
        /// </summary>
        public const string PremiumHexagonIcon = "images/icons/multipurpose/hexagon-premium.svg?v=1";
    }
}
