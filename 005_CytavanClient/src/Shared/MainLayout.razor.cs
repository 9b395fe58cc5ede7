/*
 * Builds the client's main layout shell by hand on a RenderTreeBuilder: the MudBlazor providers,
 * three cascading values (the layout itself, a reduced-motion flag and the current user), a fixed
 * icon menu on the left, the routed page body, and a row of overlays after the body.
 * BuildRenderTree creates the outer frames and calls BuildMainMenu and then BuildMainContent
 * inside the current-user cascade. Each overlay is declared once here, and its instance is stored
 * in a field through component reference capture, so the rest of the class can open and close it
 * through that field. What appears on screen depends on fields such as _selectedSkin, _location,
 * _clientClosing, the companion connection states, and the tour and survey data. Each layout
 * render rebuilds the whole tree, and Blazor diffs it against the previous one by sequence number.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Shared;

public partial class MainLayout : LayoutComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Attribute name with no value that is added to every element built in code here. The same
    /// name is written inline into each literal markup fragment, so elements from code and elements
    /// from markup carry the identical attribute and any style rule keyed on it matches both. If
    /// the value changes, every inline occurrence in the markup strings must change with it.
    /// </summary>
    private const string CssScope = "b-7dj9185c21";

    /// <summary>
    /// Builds the whole layout for one render. The providers come first as siblings, then three
    /// nested CascadingValue components wrap the MudLayout, and everything inside MudLayout comes
    /// from BuildMainMenu, BuildMainContent and a few conditional animation fragments. Each call
    /// site passes its own fixed sequence number, which Blazor uses to match frames between
    /// renders, so numbers must not be reused or moved between call sites.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The theme provider takes the shared standard client theme. The dialog, snackbar and
        // popover providers after it give MudBlazor components anywhere in the layout a host to
        // render into.
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddComponentParameter(1, "Theme", Cytavan.FrontendComponents.CytavanTheme.CytavanTheme.StandardClientTheme);
        builder.CloseComponent();
        // The "\r\n" markup frames are plain whitespace text between components. They add no
        // visible content, but they still occupy sequence numbers.
        builder.AddMarkupContent(2, "\r\n");
        builder.OpenComponent<MudDialogProvider>(3);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n");
        builder.OpenComponent<MudSnackbarProvider>(5);
        builder.CloseComponent();
        // This provider's sequence number is higher than its neighbours'. Blazor accepts numbers
        // out of order as long as each call site keeps its own, so a new frame anywhere in the
        // file needs a number not used elsewhere in it.
        builder.OpenComponent<MudPopoverProvider>(944);
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");

        // Cascades this layout instance to all descendants under the name "Layout". IsFixed is set
        // because the value is the component itself and never changes, so Blazor does not track
        // consumers for change notifications.
        builder.OpenComponent<CascadingValue<MainLayout>>(7);
        builder.AddComponentParameter(8, "Value", this);
        builder.AddComponentParameter(9, "Name", "Layout");
        builder.AddComponentParameter(10, "IsFixed", true);
        builder.AddAttribute(11, "ChildContent", new RenderFragment(layoutContent =>
        {
            // Cascades _prefersReducedMotion under the name "PrefersReducedMotion". IsFixed is not
            // set, so consumers are re-rendered when the flag changes between layout renders.
            layoutContent.OpenComponent<CascadingValue<bool>>(12);
            layoutContent.AddComponentParameter(13, "Value", _prefersReducedMotion);
            layoutContent.AddComponentParameter(14, "Name", "PrefersReducedMotion");
            layoutContent.AddAttribute(15, "ChildContent", new RenderFragment(motionContent =>
            {
                motionContent.OpenComponent<MudLayout>(16);
                // Builds the MudLayout class from a fixed base class, _backgroundStyle and an
                // optional reduced-motion class. For example, with _backgroundStyle "blue" and
                // reduced motion on, the result is "main-layout-background blue
                // prefers-reduced-motion". A null _backgroundStyle adds nothing but leaves a
                // trailing space after the base class.
                motionContent.AddComponentParameter(17, "Class",
                    "main-layout-background " + _backgroundStyle + (_prefersReducedMotion ? " prefers-reduced-motion" : string.Empty));
                motionContent.AddAttribute(18, "ChildContent", new RenderFragment(mudLayoutContent =>
                {
                    // Cascades CytavanClientAuthenticationStateProvider.CurrentUser under the name
                    // "CurrentUser", read at the moment of this render. IsFixed is set, so
                    // consumers are not notified through this cascade if the user object later
                    // changes.
                    mudLayoutContent.OpenComponent<CascadingValue<UserDto>>(19);
                    mudLayoutContent.AddComponentParameter(20, "Value", CytavanClientAuthenticationStateProvider.CurrentUser);
                    mudLayoutContent.AddComponentParameter(21, "IsFixed", true);
                    mudLayoutContent.AddComponentParameter(22, "Name", "CurrentUser");
                    mudLayoutContent.AddAttribute(23, "ChildContent", new RenderFragment(userContent =>
                    {
                        // The menu is emitted before the main content, so in document order the
                        // drawer comes first and the page body and overlays follow it.
                        BuildMainMenu(userContent);
                        userContent.AddMarkupContent(204, "\r\n            ");
                        BuildMainContent(userContent);
                    }));
                    mudLayoutContent.CloseComponent();

                    // The holiday snowfall animation needs a selected skin whose InternalName
                    // equals the Holiday2024 constant and a current location that does not contain
                    // "/game-explore". string.Contains is ordinal and case-sensitive, so only that
                    // exact path fragment suppresses it.
                    if (_selectedSkin is not null && !_location.Contains("/game-explore") &&
                        _selectedSkin.InternalName == SkinNameConstants.Holiday2024SkinInternalName)
                    {
                        // The player is fixed over the full viewport at z-index 0 with
                        // pointer-events none. It draws over the page, but clicks pass through it
                        // to the menu and content underneath.
                        mudLayoutContent.AddMarkupContent(941, "<dotlottie-player src=\"/animations/01_snowfall_animation_seamless_loop.json\" background=\"Transparent\" speed=\"1\" style=\"width: 100%; height: 100%; position:fixed; z-index:0; top: 0; left: 0; pointer-events: none;\" direction=\"1\" mode=\"normal\" loop autoplay fit=\"BoxFit.cover\" b-7dj9185c21></dotlottie-player>");
                    }

                    // Same rule as the holiday block, but for the Luminescent skin. Because the
                    // two constants are compared against one InternalName, at most one of the two
                    // animations is emitted per render, assuming the constants differ.
                    if (_selectedSkin is not null && !_location.Contains("/game-explore") &&
                        _selectedSkin.InternalName == SkinNameConstants.LuminescentSkinInternalName)
                    {
                        mudLayoutContent.AddMarkupContent(942, "<dotlottie-player src=\"/animations/BubblesBlue.json\" background=\"Transparent\" speed=\"1\" style=\"width: 100%; height: 100%; position:fixed; z-index:0; top: 0; left: 0; pointer-events: none;\" direction=\"1\" mode=\"normal\" loop autoplay fit=\"BoxFit.cover\" b-7dj9185c21></dotlottie-player>");
                    }

                    // When _clientClosing is set, a closing screen with a loading animation is
                    // appended as the last child of MudLayout. Its sequence number 943 differs
                    // from the skin blocks, so Blazor can add or remove it on its own.
                    if (_clientClosing)
                    {
                        mudLayoutContent.AddMarkupContent(943, "<div class=\"closing-screen\" b-7dj9185c21><div class=\"closing-screen-animation\" b-7dj9185c21><dotlottie-player src=\"/animations/general-loading-animation.json?v=1\" background=\"Transparent\" speed=\"1\" style=\"max-width: 300px;\" direction=\"1\" mode=\"normal\" loop autoplay b-7dj9185c21></dotlottie-player></div></div>");
                    }
                }));
                motionContent.CloseComponent();
            }));
            layoutContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the left icon drawer. It holds an optional active-game shortcut, an upper stack of
    /// navigation icons and a lower stack of settings, support, companion-app and logout icons.
    /// Each icon is a MudNavLink wrapped in a MudTooltip whose text comes from the localizer or,
    /// for pricing, from a field.
    /// </summary>
    private void BuildMainMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDrawer>(24);
        builder.AddComponentParameter(25, "id", "main-menu-el");
        builder.AddComponentParameter(26, "Style", "overflow-y: clip;");
        builder.AddComponentParameter(27, "Anchor", Anchor.Left);
        builder.AddComponentParameter(28, "Elevation", 0);
        // Open is always passed as true and Overlay is off, so the menu stays visible and
        // never dims the page behind it.
        builder.AddComponentParameter(29, "Open", true);
        // ClipMode Never together with the fixed 64px width and 100% height keeps the drawer as a
        // narrow full-height column. The inline overflow-y clip style stops it from scrolling.
        builder.AddComponentParameter(30, "ClipMode", DrawerClipMode.Never);
        builder.AddComponentParameter(31, "Width", "64px");
        builder.AddComponentParameter(32, "Height", "100%");
        builder.AddComponentParameter(33, "Overlay", false);
        // The Responsive variant is combined with Open fixed to true, so the drawer stays open
        // whatever the screen width.
        builder.AddComponentParameter(34, "Variant", DrawerVariant.Responsive);
        builder.AddAttribute(35, "ChildContent", new RenderFragment(drawerContent =>
        {
            // The shortcut to the running game appears only while ActiveGame is not null. It is
            // the first child of the drawer, above the menu buttons.
            if (ActiveGame != null)
            {
                drawerContent.OpenComponent<NavLink>(36);
                drawerContent.AddComponentParameter(37, "class", "active-game");
                // Builds the details route from the game and version ids. For example, GameId 12
                // and VersionId 3 give "/game-details/12/version/3".
                drawerContent.AddComponentParameter(38, "href", $"/game-details/{ActiveGame.GameId}/version/{ActiveGame.VersionId}");
                drawerContent.AddAttribute(39, "ChildContent", new RenderFragment(activeGameContent =>
                {
                    activeGameContent.OpenComponent<MudImage>(40);
                    // The cover image is drawn at 42 by 25 pixels with a primary-coloured border.
                    // CoverUri is passed through as the image source without any check here.
                    activeGameContent.AddComponentParameter(41, "Width", 42);
                    activeGameContent.AddComponentParameter(42, "Height", 25);
                    activeGameContent.AddComponentParameter(43, "Src", ActiveGame.CoverUri);
                    activeGameContent.AddComponentParameter(44, "Style", "border: 2px solid var(--primary-color); border-radius: var(--default-border-radius);");
                    activeGameContent.CloseComponent();
                }));
                drawerContent.CloseComponent();
            }

            // Wraps both button stacks in one div. The attribute is added by hand because elements
            // opened with OpenElement do not get it from markup text.
            drawerContent.OpenElement(45, "div");
            drawerContent.AddAttribute(46, "class", "menu-buttons");
            drawerContent.AddAttribute(47, CssScope);

            // The upper stack lays its icons out in a column (Row false), with no spacing, centred
            // horizontally and packed at the top.
            drawerContent.OpenComponent<MudStack>(48);
            drawerContent.AddComponentParameter(49, "Row", false);
            drawerContent.AddComponentParameter(50, "Spacing", 0);
            drawerContent.AddComponentParameter(51, "AlignItems", AlignItems.Center);
            drawerContent.AddComponentParameter(52, "Class", "upper-btns");
            drawerContent.AddComponentParameter(53, "Justify", Justify.FlexStart);
            drawerContent.AddAttribute(54, "ChildContent", new RenderFragment(upperButtons =>
            {
                // Each menu entry follows the same pattern: a MudTooltip placed on top with the
                // "main-menu-tooltip" class, holding a MudNavLink with a fixed element id, whose
                // only content is an empty div. The div's class names the icon to draw.
                upperButtons.OpenComponent<MudTooltip>(55);
                upperButtons.AddComponentParameter(56, "Text", _localizer["client_mainmenu_tooltip_home"].Value);
                upperButtons.AddComponentParameter(57, "Placement", Placement.Top);
                upperButtons.AddComponentParameter(58, "Class", "main-menu-tooltip");
                upperButtons.AddAttribute(59, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudBadge>(60);
                    // The home icon sits inside a MudBadge that shows a small red dot at its
                    // bottom right whenever _displayNotification is true.
                    tooltipContent.AddComponentParameter(61, "Visible", _displayNotification);
                    tooltipContent.AddComponentParameter(62, "Overlap", true);
                    tooltipContent.AddComponentParameter(63, "Origin", Origin.BottomRight);
                    tooltipContent.AddComponentParameter(64, "Dot", true);
                    tooltipContent.AddComponentParameter(65, "Color", Color.Error);
                    tooltipContent.AddAttribute(66, "ChildContent", new RenderFragment(badgeContent =>
                    {
                        badgeContent.OpenComponent<MudNavLink>(67);
                        badgeContent.AddComponentParameter(68, "id", "main-menu-home-el");
                        badgeContent.AddComponentParameter(69, "ActiveClass", "active-menu-icon-background");
                        badgeContent.AddComponentParameter(70, "Match", NavLinkMatch.Prefix);
                        // The home link has no Href. Navigation is left to the OpenHome click
                        // handler, while ActiveClass and Prefix matching are still passed to the
                        // link.
                        badgeContent.AddComponentParameter(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
                        badgeContent.AddAttribute(72, "ChildContent", new RenderFragment(linkContent =>
                        {
                            linkContent.AddMarkupContent(73, "<div class=\"client-main-menu-icon home-menu-icon\" b-7dj9185c21></div>");
                        }));
                        badgeContent.CloseComponent();
                    }));
                    tooltipContent.CloseComponent();
                }));
                upperButtons.CloseComponent();
                upperButtons.AddMarkupContent(74, "\r\n                        ");

                upperButtons.OpenComponent<MudTooltip>(75);
                upperButtons.AddComponentParameter(76, "Text", _localizer["client_mainmenu_tooltip_games"].Value);
                upperButtons.AddComponentParameter(77, "Placement", Placement.Top);
                upperButtons.AddComponentParameter(78, "Class", "main-menu-tooltip");
                upperButtons.AddAttribute(79, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(80);
                    tooltipContent.AddComponentParameter(81, "id", "main-menu-games-el");
                    tooltipContent.AddComponentParameter(82, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(83, "Match", NavLinkMatch.Prefix);
                    // Prefix matching keeps this icon highlighted on any URL that starts with
                    // "/game-explore", including its sub-pages. The same rule applies to
                    // "/favorites", "/forum", "/support" and the two settings routes.
                    tooltipContent.AddComponentParameter(84, "Href", "/game-explore");
                    tooltipContent.AddAttribute(85, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(86, "<div class=\"client-main-menu-icon game-explore-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                upperButtons.CloseComponent();
                upperButtons.AddMarkupContent(87, "\r\n                        ");

                upperButtons.OpenComponent<MudTooltip>(88);
                upperButtons.AddComponentParameter(89, "Text", _localizer["client_mainmenu_tooltip_favorites"].Value);
                upperButtons.AddComponentParameter(90, "Placement", Placement.Top);
                upperButtons.AddComponentParameter(91, "Class", "main-menu-tooltip");
                upperButtons.AddAttribute(92, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(93);
                    tooltipContent.AddComponentParameter(94, "id", "main-menu-favorites-el");
                    tooltipContent.AddComponentParameter(95, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(96, "Match", NavLinkMatch.Prefix);
                    tooltipContent.AddComponentParameter(97, "Href", "/favorites");
                    tooltipContent.AddAttribute(98, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(99, "<div class=\"client-main-menu-icon favorites-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                upperButtons.CloseComponent();
                upperButtons.AddMarkupContent(100, "\r\n                        ");

                upperButtons.OpenComponent<MudTooltip>(101);
                upperButtons.AddComponentParameter(102, "Text", _localizer["client_mainmenu_tooltip_forum"].Value);
                upperButtons.AddComponentParameter(103, "Placement", Placement.Top);
                upperButtons.AddComponentParameter(104, "Class", "main-menu-tooltip");
                upperButtons.AddAttribute(105, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(106);
                    tooltipContent.AddComponentParameter(107, "id", "main-menu-forum-el");
                    tooltipContent.AddComponentParameter(108, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(109, "Match", NavLinkMatch.Prefix);
                    tooltipContent.AddComponentParameter(110, "Href", "/forum");
                    tooltipContent.AddAttribute(111, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(112, "<div class=\"client-main-menu-icon forum-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                upperButtons.CloseComponent();
                upperButtons.AddMarkupContent(113, "\r\n                        ");

                upperButtons.OpenComponent<MudTooltip>(114);
                // Unlike the other tooltips, the pricing tooltip text comes from
                // _pricingMenuTooltipText rather than a fixed localizer key, so it can change
                // between renders.
                upperButtons.AddComponentParameter(115, "Text", _pricingMenuTooltipText);
                upperButtons.AddComponentParameter(116, "Placement", Placement.Top);
                upperButtons.AddComponentParameter(117, "Class", "main-menu-tooltip");
                upperButtons.AddAttribute(118, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(119);
                    tooltipContent.AddComponentParameter(120, "id", "main-menu-pricing-el");
                    tooltipContent.AddComponentParameter(121, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(122, "Match", NavLinkMatch.Prefix);
                    // The pricing link target comes from _pricingMenuHref, which is read on every
                    // render. Prefix matching is applied against whatever value it holds at that
                    // moment.
                    tooltipContent.AddComponentParameter(123, "Href", _pricingMenuHref);
                    tooltipContent.AddAttribute(124, "ChildContent", new RenderFragment(linkContent =>
                    {
                        // The pricing icon is built with OpenElement instead of literal markup so
                        // that _pricingMenuIconStyle can be set as its inline style. That is why
                        // the scope attribute is then added explicitly.
                        linkContent.OpenElement(125, "div");
                        linkContent.AddAttribute(126, "class", "client-main-menu-icon pricing-menu-icon");
                        linkContent.AddAttribute(127, "style", _pricingMenuIconStyle);
                        linkContent.AddAttribute(128, CssScope);
                        linkContent.CloseElement();
                    }));
                    tooltipContent.CloseComponent();
                }));
                upperButtons.CloseComponent();
            }));
            drawerContent.CloseComponent();
            drawerContent.AddMarkupContent(129, "\r\n                    ");

            // The lower stack uses the "lower-btns mb-4" classes and is otherwise laid out like
            // the upper one.
            drawerContent.OpenComponent<MudStack>(130);
            drawerContent.AddComponentParameter(131, "Row", false);
            drawerContent.AddComponentParameter(132, "Spacing", 0);
            drawerContent.AddComponentParameter(133, "Class", "lower-btns mb-4");
            drawerContent.AddComponentParameter(134, "AlignItems", AlignItems.Center);
            drawerContent.AddComponentParameter(135, "Justify", Justify.FlexStart);
            drawerContent.AddAttribute(136, "ChildContent", new RenderFragment(lowerButtons =>
            {
                lowerButtons.OpenComponent<MudTooltip>(137);
                lowerButtons.AddComponentParameter(138, "Text", _localizer["client_mainmenu_tooltip_profile_settings"].Value);
                lowerButtons.AddComponentParameter(139, "Placement", Placement.Top);
                lowerButtons.AddComponentParameter(140, "Class", "main-menu-tooltip");
                lowerButtons.AddAttribute(141, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(142);
                    tooltipContent.AddComponentParameter(143, "id", "main-menu-settings-el");
                    tooltipContent.AddComponentParameter(144, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(145, "Match", NavLinkMatch.Prefix);
                    // "/settings/profile" and "/settings/application" are separate prefixes. Each
                    // icon is highlighted only under its own branch, and a bare "/settings" URL
                    // highlights neither.
                    tooltipContent.AddComponentParameter(146, "Href", "/settings/profile");
                    tooltipContent.AddAttribute(147, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(148, "<div class=\"client-main-menu-icon profile-settings-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                lowerButtons.CloseComponent();
                lowerButtons.AddMarkupContent(149, "\r\n                        ");

                lowerButtons.OpenComponent<MudTooltip>(150);
                lowerButtons.AddComponentParameter(151, "Text", _localizer["client_mainmenu_tooltip_settings"].Value);
                lowerButtons.AddComponentParameter(152, "Placement", Placement.Top);
                lowerButtons.AddComponentParameter(153, "Class", "main-menu-tooltip");
                lowerButtons.AddAttribute(154, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(155);
                    tooltipContent.AddComponentParameter(156, "id", "main-menu-settings-el");
                    tooltipContent.AddComponentParameter(157, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(158, "Match", NavLinkMatch.Prefix);
                    tooltipContent.AddComponentParameter(159, "Href", "/settings/application");
                    tooltipContent.AddAttribute(160, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(161, "<div class=\"client-main-menu-icon settings-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                lowerButtons.CloseComponent();
                lowerButtons.AddMarkupContent(162, "\r\n                        ");

                lowerButtons.OpenComponent<MudTooltip>(163);
                lowerButtons.AddComponentParameter(164, "Text", _localizer["client_mainmenu_tooltip_support"].Value);
                lowerButtons.AddComponentParameter(165, "Placement", Placement.Top);
                lowerButtons.AddComponentParameter(166, "Class", "main-menu-tooltip");
                lowerButtons.AddAttribute(167, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(168);
                    tooltipContent.AddComponentParameter(169, "id", "main-menu-support-el");
                    tooltipContent.AddComponentParameter(170, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(171, "Match", NavLinkMatch.Prefix);
                    tooltipContent.AddComponentParameter(172, "Href", "/support");
                    tooltipContent.AddAttribute(173, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(174, "<div class=\"client-main-menu-icon help-center-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                lowerButtons.CloseComponent();
                lowerButtons.AddMarkupContent(175, "\r\n                        ");

                lowerButtons.OpenComponent<MudTooltip>(176);
                lowerButtons.AddComponentParameter(177, "Text", _localizer["client_mainmenu_tooltip_apps"].Value);
                lowerButtons.AddComponentParameter(178, "Placement", Placement.Top);
                lowerButtons.AddComponentParameter(179, "Class", "main-menu-tooltip");
                lowerButtons.AddAttribute(180, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(181);
                    tooltipContent.AddComponentParameter(182, "id", "main-menu-phone-el");
                    // The companion-app entry drives its highlight from _appOverlayOpen through
                    // Class instead of ActiveClass. It therefore looks active while its overlay is
                    // open, not because of the URL.
                    tooltipContent.AddComponentParameter(183, "Class", _appOverlayOpen ? "active-menu-icon-background" : "");
                    // Match All is used here, and the link has no Href; opening the overlay is
                    // left to the OpenMobileAppOverlay click handler.
                    tooltipContent.AddComponentParameter(184, "Match", NavLinkMatch.All);
                    tooltipContent.AddComponentParameter(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMobileAppOverlay));
                    tooltipContent.AddAttribute(186, "ChildContent", new RenderFragment(linkContent =>
                    {
                        // Chooses one of three phone icons. If either the mobile or the overlay
                        // connection is Connected, the connected icon wins. Otherwise a Connecting
                        // mobile state gives the connecting icon, and everything else gives the
                        // plain icon. For example, mobile Connecting with overlay Connected shows
                        // the connected icon, because the first test runs first.
                        if (_mobileConnectionState == CompanionAppConnectionStates.Connected ||
                            _overlayConnectionState == CompanionAppConnectionStates.Connected)
                        {
                            linkContent.AddMarkupContent(187, "<div class=\"client-main-menu-icon phone-connected-menu-icon\" b-7dj9185c21></div>");
                        }
                        else if (_mobileConnectionState == CompanionAppConnectionStates.Connecting)
                        {
                            // Only the mobile connection state is checked for Connecting. A
                            // connecting overlay connection alone falls through to the plain icon.
                            linkContent.AddMarkupContent(188, "<div class=\"client-main-menu-icon phone-connecting-menu-icon\" b-7dj9185c21></div>");
                        }
                        else
                        {
                            linkContent.AddMarkupContent(189, "<div class=\"client-main-menu-icon phone-menu-icon\" b-7dj9185c21></div>");
                        }
                    }));
                    tooltipContent.CloseComponent();
                }));
                lowerButtons.CloseComponent();
                lowerButtons.AddMarkupContent(190, "\r\n                        ");

                lowerButtons.OpenComponent<MudTooltip>(191);
                lowerButtons.AddComponentParameter(192, "Text", _localizer["client_mainmenu_tooltip_logout"].Value);
                lowerButtons.AddComponentParameter(193, "Placement", Placement.Top);
                lowerButtons.AddComponentParameter(194, "Class", "main-menu-tooltip");
                lowerButtons.AddAttribute(195, "ChildContent", new RenderFragment(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudNavLink>(196);
                    tooltipContent.AddComponentParameter(197, "id", "main-menu-logout-el");
                    tooltipContent.AddComponentParameter(198, "ActiveClass", "active-menu-icon-background");
                    tooltipContent.AddComponentParameter(199, "Class", "client-menu-icon");
                    tooltipContent.AddComponentParameter(200, "Match", NavLinkMatch.Prefix);
                    // The click is bound to _logoutOverlay.OpenAsync using the instance the field
                    // holds while this frame is built. The field is filled by the reference
                    // capture in BuildMainContent, which Blazor applies only after a render
                    // completes, so the menu reads the instance stored by an earlier render.
                    tooltipContent.AddComponentParameter(201, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _logoutOverlay.OpenAsync));
                    tooltipContent.AddAttribute(202, "ChildContent", new RenderFragment(linkContent =>
                    {
                        linkContent.AddMarkupContent(203, "<div class=\"client-main-menu-icon log-out-menu-icon\" b-7dj9185c21></div>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                lowerButtons.CloseComponent();
            }));
            drawerContent.CloseComponent();
            drawerContent.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the main content area: the routed page Body inside a container, followed by every
    /// overlay the layout owns. Each overlay's Body is a RenderFragment that reads fields at the
    /// time the overlay renders it. Each overlay's instance is stored in a field by
    /// AddComponentReferenceCapture, and the rest of the class opens and closes overlays through
    /// those fields.
    /// </summary>
    private void BuildMainContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMainContent>(205);
        builder.AddAttribute(206, "ChildContent", new RenderFragment(mainContent =>
        {
            mainContent.OpenComponent<MudContainer>(207);
            // MaxWidth.False removes MudContainer's width limit, so the routed page can use the
            // full width beside the drawer.
            mainContent.AddComponentParameter(208, "MaxWidth", MaxWidth.False);
            mainContent.AddAttribute(209, "ChildContent", new RenderFragment(containerContent =>
            {
                // Body is the page content Blazor passes to a layout component, and it is the only
                // page-specific content in this tree.
                containerContent.AddContent(210, Body);
            }));
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(211, "\r\n                ");

            // Logout confirmation
            mainContent.OpenComponent<CytavanOverlay>(212);
            // The logout confirmation can also be dismissed with its close button. Its two buttons
            // call CloseAsync on the overlay itself and LogoutOverlayOkBtn.
            mainContent.AddComponentParameter(213, "EnableCloseButton", true);
            mainContent.AddComponentParameter(214, "Class", "default-overlay");
            mainContent.AddAttribute(215, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(216);
                body.AddComponentParameter(217, "Typo", Typo.h3);
                body.AddAttribute(218, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(219, _localizer["logout_confirmation_text"].Value);
                }));
                body.CloseComponent();
                body.AddMarkupContent(220, "\r\n\r\n                        ");
                body.OpenElement(221, "div");
                body.AddAttribute(222, "class", "d-flex mt-6 gap-3 justify-center");
                body.AddAttribute(223, CssScope);
                body.OpenComponent<CytavanButton>(224);
                body.AddComponentParameter(225, "Text", _localizer["general_cancel_btn"].Value);
                body.AddComponentParameter(226, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(227, "Variant", Variant.Outlined);
                body.AddComponentParameter(228, "Color", Color.Surface);
                // Cancel binds directly to _logoutOverlay.CloseAsync. The delegate targets the
                // instance the field holds when this body fragment is rendered.
                body.AddComponentParameter(229, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _logoutOverlay.CloseAsync));
                body.CloseComponent();
                body.AddMarkupContent(230, "\r\n                            ");
                body.OpenComponent<CytavanButton>(231);
                body.AddComponentParameter(232, "Text", _localizer["general_logout_button_text"].Value);
                body.AddComponentParameter(233, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(234, "Variant", Variant.Filled);
                body.AddComponentParameter(235, "Color", Color.Primary);
                // Only the primary button goes to LogoutOverlayOkBtn, so whatever logout steps
                // exist are reached through that handler alone.
                body.AddComponentParameter(236, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LogoutOverlayOkBtn));
                body.CloseComponent();
                body.CloseElement();
            }));
            // Stores this overlay instance in _logoutOverlay once rendering completes. The menu's
            // logout click and this overlay's cancel button both depend on that field.
            mainContent.AddComponentReferenceCapture(237, value => _logoutOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(238, "\r\n\r\n                ");

            // Client update ready
            mainContent.OpenComponent<CytavanOverlay>(239);
            mainContent.AddComponentParameter(240, "EnableCloseButton", true);
            mainContent.AddComponentParameter(241, "Class", "default-overlay");
            // The update overlay reports closing to OnClientUpdateOverlayClosed, so closing it
            // with the close button reaches that handler too.
            mainContent.AddComponentParameter(242, "OnOverlayClose", EventCallback.Factory.Create(this, OnClientUpdateOverlayClosed));
            mainContent.AddAttribute(243, "Body", new RenderFragment(body =>
            {
                body.OpenElement(244, "div");
                body.AddAttribute(245, "class", "d-flex flex-column justify-center align-center");
                body.AddAttribute(246, CssScope);
                body.OpenComponent<CytavanPlainText>(247);
                body.AddComponentParameter(248, "Typo", Typo.h3);
                body.AddAttribute(249, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(250, "b");
                    text.AddAttribute(251, CssScope);
                    text.AddContent(252, _localizer["client_update_ready_overlay_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(253, "\r\n                            <br b-7dj9185c21>\r\n                            ");
                body.OpenComponent<CytavanPlainText>(254);
                body.AddComponentParameter(255, "Typo", Typo.inherit);
                body.AddAttribute(256, "ChildContent", new RenderFragment(text =>
                {
                    // The body text follows _clientUpdateService.IsInstalling: while an install
                    // runs it shows the restarting text, otherwise the update-ready text. It only
                    // changes when the overlay body is rendered again.
                    text.AddContent(257, (_clientUpdateService.IsInstalling
                        ? _localizer["loading_update_restarting"]
                        : _localizer["client_update_ready_overlay_text"]).Value);
                }));
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(258, "\r\n                        ");
                body.OpenElement(259, "div");
                body.AddAttribute(260, "class", "d-flex mt-7 gap-3 justify-center");
                body.AddAttribute(261, CssScope);
                body.OpenComponent<CytavanButton>(262);
                body.AddComponentParameter(263, "Text", _localizer["client_update_ready_overlay_restart_button"].Value);
                body.AddComponentParameter(264, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(265, "Variant", Variant.Filled);
                body.AddComponentParameter(266, "Color", Color.Primary);
                // The restart button is disabled while IsInstalling is true, so it cannot be
                // pressed again during an install that is already running.
                body.AddComponentParameter(267, "Disabled", _clientUpdateService.IsInstalling);
                // The restart click is bound straight to the update service's
                // InstallDownloadedUpdateAsync; no handler in this layout sits between them.
                body.AddComponentParameter(268, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _clientUpdateService.InstallDownloadedUpdateAsync));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(269, value => _clientUpdateOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(270, "\r\n\r\n                ");

            // Companion apps
            mainContent.OpenComponent<CytavanOverlay>(271);
            mainContent.AddComponentParameter(272, "EnableCloseButton", true);
            // The companion-apps overlay adds an "app-overlay" class to the default overlay class,
            // and closing it reports to OnMobileAppOverlayClosed.
            mainContent.AddComponentParameter(273, "Class", "default-overlay app-overlay");
            mainContent.AddComponentParameter(274, "OnOverlayClose", EventCallback.Factory.Create(this, OnMobileAppOverlayClosed));
            mainContent.AddAttribute(275, "Body", new RenderFragment(body =>
            {
                body.OpenElement(276, "div");
                body.AddAttribute(277, "class", "d-flex flex-row justify-center gap-3 mt-5");
                body.AddAttribute(278, CssScope);
                body.OpenElement(279, "div");
                body.AddAttribute(280, "class", "d-flex flex-column gap-3 justify-center");
                body.AddAttribute(281, CssScope);
                body.OpenElement(282, "a");
                body.AddAttribute(283, "class", "d-flex flex-column");
                // The store badge links come from localizer keys and open in a new browsing
                // context through target "_blank". The badge images come from the _googlebadge and
                // _applebadge fields.
                body.AddAttribute(284, "href", _localizer["index_google_badge_link"].Value);
                body.AddAttribute(285, "target", "_blank");
                body.AddAttribute(286, CssScope);
                body.OpenElement(287, "img");
                // All three badge images are given the same fixed size of 259 by 128 pixels.
                body.AddAttribute(288, "src", _googlebadge);
                body.AddAttribute(289, "width", "259");
                body.AddAttribute(290, "height", "128");
                body.AddAttribute(291, CssScope);
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(292, "\r\n                                ");
                body.OpenElement(293, "a");
                body.AddAttribute(294, "class", "d-flex flex-column");
                body.AddAttribute(295, "href", _localizer["index_apple_badge_link"].Value);
                body.AddAttribute(296, "target", "_blank");
                body.AddAttribute(297, CssScope);
                body.OpenElement(298, "img");
                body.AddAttribute(299, "src", _applebadge);
                body.AddAttribute(300, "width", "259");
                body.AddAttribute(301, "height", "128");
                body.AddAttribute(302, CssScope);
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(303, "\r\n                            ");
                body.OpenElement(304, "div");
                body.AddAttribute(305, "class", "d-flex flex-column ml-6 app-overlay-text");
                body.AddAttribute(306, CssScope);
                body.OpenComponent<CytavanPlainText>(307);
                body.AddComponentParameter(308, "Typo", Typo.h3);
                body.AddAttribute(309, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(310, "b");
                    text.AddAttribute(311, CssScope);
                    text.AddContent(312, _localizer["get_second_screen_app_modal_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(313, "\r\n                                <br b-7dj9185c21>\r\n                                ");
                body.OpenComponent<CytavanPlainText>(314);
                body.AddAttribute(315, "ChildContent", new RenderFragment(text =>
                {
                    // Wrapping the localized text in MarkupString makes Blazor insert it as raw
                    // HTML instead of encoded text, so the resource string may carry markup such
                    // as links or line breaks. The same holds for every other MarkupString in this
                    // file.
                    text.AddContent(316, new MarkupString(_localizer["second_screen_app_modal_text"].Value));
                }));
                body.CloseComponent();
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(317, "\r\n\r\n                        ");
                body.OpenComponent<MudDivider>(318);
                body.AddComponentParameter(319, "Class", "mt-5 mb-7");
                body.CloseComponent();
                body.AddMarkupContent(320, "\r\n\r\n                        ");
                body.OpenElement(321, "div");
                body.AddAttribute(322, "class", "d-flex justify-center flex-row");
                body.AddAttribute(323, CssScope);
                body.OpenElement(324, "a");
                body.AddAttribute(325, "class", "d-flex flex-column");
                body.AddAttribute(326, "href", _localizer["ms_ovleray_link"].Value);
                body.AddAttribute(327, "target", "_blank");
                body.AddAttribute(328, CssScope);
                body.OpenElement(329, "img");
                body.AddAttribute(330, "src", _msbadge);
                body.AddAttribute(331, "width", "259");
                body.AddAttribute(332, "height", "128");
                body.AddAttribute(333, CssScope);
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(334, "\r\n                            ");
                body.OpenElement(335, "div");
                body.AddAttribute(336, "class", "d-flex flex-column ml-6 app-overlay-text");
                body.AddAttribute(337, CssScope);
                body.OpenComponent<CytavanPlainText>(338);
                body.AddComponentParameter(339, "Typo", Typo.h3);
                body.AddAttribute(340, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(341, "b");
                    text.AddAttribute(342, CssScope);
                    text.AddContent(343, _localizer["second_screen_overlay_ms_title"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(344, "\r\n                                <br b-7dj9185c21>\r\n                                ");
                body.OpenComponent<CytavanPlainText>(345);
                body.AddComponentParameter(346, "Class", "align-self-start");
                body.AddAttribute(347, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(348, _localizer["second_screen_overlay_ms_text"].Value);
                }));
                body.CloseComponent();
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(349, "\r\n\r\n                        ");
                body.OpenComponent<MudDivider>(350);
                body.AddComponentParameter(351, "Class", "mt-5 mt-6");
                body.CloseComponent();
                body.AddMarkupContent(352, "\r\n\r\n                        ");
                body.OpenElement(353, "div");
                body.AddAttribute(354, "class", "d-flex mt-6 gap-3 justify-center");
                body.AddAttribute(355, CssScope);
                body.OpenComponent<CytavanButton>(356);
                body.AddComponentParameter(357, "Text", _localizer["disconnect_devices_button_text"].Value);
                body.AddComponentParameter(358, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(359, "Variant", Variant.Outlined);
                body.AddComponentParameter(360, "Color", Color.Surface);
                // "Disconnect devices" is handed to DisconnectDevices. The OK button next to it
                // only closes the overlay through _mobileAppOverlay.CloseAsync.
                body.AddComponentParameter(361, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DisconnectDevices));
                body.CloseComponent();
                body.AddMarkupContent(362, "\r\n                            ");
                body.OpenComponent<CytavanButton>(363);
                body.AddComponentParameter(364, "Text", _localizer["general_ok_button_text"].Value);
                body.AddComponentParameter(365, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(366, "Variant", Variant.Filled);
                body.AddComponentParameter(367, "Color", Color.Primary);
                body.AddComponentParameter(368, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _mobileAppOverlay.CloseAsync));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(369, value => _mobileAppOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(370, "\r\n\r\n                ");

            // Connection confirmation code
            mainContent.OpenComponent<CytavanOverlay>(371);
            // The connection-confirmation overlay has no close button, so the user has to choose
            // Deny or Confirm to leave it.
            mainContent.AddComponentParameter(372, "EnableCloseButton", false);
            mainContent.AddComponentParameter(373, "Class", "default-overlay");
            mainContent.AddAttribute(374, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(375);
                body.AddComponentParameter(376, "Typo", Typo.h3);
                body.AddAttribute(377, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(378, "b");
                    text.AddAttribute(379, CssScope);
                    text.AddContent(380, _localizer["get_second_screen_app_modal_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(381, "\r\n\r\n                        ");
                body.OpenElement(382, "div");
                body.AddAttribute(383, "class", "d-flex flex-column justify-center gap-3 mt-6");
                body.AddAttribute(384, CssScope);
                body.OpenComponent<CytavanPlainText>(385);
                body.AddAttribute(386, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(387, _localizer["second_screen_app_confirm_connection_code_text"].Value);
                }));
                body.CloseComponent();
                body.AddMarkupContent(388, "\r\n                            ");
                body.OpenComponent<CytavanPlainText>(389);
                body.AddComponentParameter(390, "Typo", Typo.inherit);
                body.AddAttribute(391, "ChildContent", new RenderFragment(text =>
                {
                    // _verificationCode is shown through ToString with no formatting, between the
                    // two explanatory texts. Whatever type it has decides the exact text shown.
                    text.AddContent(392, _verificationCode.ToString());
                }));
                body.CloseComponent();
                body.AddMarkupContent(393, "\r\n                            ");
                body.OpenComponent<CytavanPlainText>(394);
                body.AddAttribute(395, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(396, _localizer["second_screen_app_confirm_connection_text"].Value);
                }));
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(397, "\r\n\r\n                        ");
                body.OpenElement(398, "div");
                body.AddAttribute(399, "class", "d-flex mt-6 gap-3 justify-center");
                body.AddAttribute(400, CssScope);
                body.OpenComponent<CytavanButton>(401);
                body.AddComponentParameter(402, "Text", _localizer["general_deny_button_text"].Value);
                body.AddComponentParameter(403, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(404, "Variant", Variant.Outlined);
                body.AddComponentParameter(405, "Color", Color.Surface);
                // Deny goes to ConnectionDeny and Confirm to ConnectionConfirm. Neither button
                // closes the overlay directly here, so closing is left to those handlers.
                body.AddComponentParameter(406, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConnectionDeny));
                body.CloseComponent();
                body.AddMarkupContent(407, "\r\n                            ");
                body.OpenComponent<CytavanButton>(408);
                body.AddComponentParameter(409, "Text", _localizer["general_confirm_button_text"].Value);
                body.AddComponentParameter(410, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(411, "Variant", Variant.Filled);
                body.AddComponentParameter(412, "Color", Color.Primary);
                body.AddComponentParameter(413, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConnectionConfirm));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(414, value => _connectionConfirmOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(415, "\r\n\r\n                ");

            // Achievement unlocked
            mainContent.OpenComponent<CytavanOverlay>(416);
            mainContent.AddComponentParameter(417, "EnableCloseButton", true);
            mainContent.AddComponentParameter(418, "Class", "default-overlay");
            mainContent.AddComponentParameter(419, "OnOverlayClose", EventCallback.Factory.Create(this, OnAchievementOverlayClosed));
            // The achievement overlay's body is the AchievementUnlockedOverlayBody method, passed
            // as a RenderFragment, rather than an inline lambda. Closing the overlay reports to
            // OnAchievementOverlayClosed.
            mainContent.AddAttribute(420, "Body", new RenderFragment(AchievementUnlockedOverlayBody));
            mainContent.AddComponentReferenceCapture(575, value => _achievementUnlockedOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(576, "\r\n\r\n                ");

            // Tour start
            mainContent.OpenComponent<ClientTourOverlay>(577);
            // The tour start overlay reports opening to OnStartOverlayOpened. OnSkip and the Skip
            // button both route to TourSkipClicked, so the close button and Skip lead to the same
            // handler.
            mainContent.AddComponentParameter(578, "OnOverlayOpen", EventCallback.Factory.Create(this, OnStartOverlayOpened));
            mainContent.AddComponentParameter(579, "Class", "default-overlay");
            mainContent.AddComponentParameter(580, "EnableCloseButton", true);
            mainContent.AddComponentParameter(581, "OnSkip", EventCallback.Factory.Create(this, TourSkipClicked));
            mainContent.AddAttribute(582, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(583);
                body.AddComponentParameter(584, "Typo", Typo.h3);
                body.AddAttribute(585, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(586, "b");
                    text.AddAttribute(587, CssScope);
                    text.AddContent(588, _localizer["client_tour_overlay_0_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(589, "\r\n                        <br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(590);
                body.AddComponentParameter(591, "Typo", Typo.inherit);
                body.AddAttribute(592, "ChildContent", new RenderFragment(text =>
                {
                    // The intro text is localized markup and is inserted as raw HTML.
                    text.AddContent(593, new MarkupString(_localizer["client_tour_overlay_0_text"].Value));
                }));
                body.CloseComponent();
                body.AddMarkupContent(594, "\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenElement(595, "div");
                body.AddAttribute(596, "class", "d-flex mt-6 gap-2 justify-center");
                body.AddAttribute(597, CssScope);
                body.OpenComponent<CytavanButton>(598);
                body.AddComponentParameter(599, "Text", _localizer["client_tour_skip_txt"].Value);
                body.AddComponentParameter(600, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(601, "Variant", Variant.Outlined);
                body.AddComponentParameter(602, "Color", Color.Surface);
                body.AddComponentParameter(603, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourSkipClicked));
                body.CloseComponent();
                body.AddMarkupContent(604, "\r\n                            ");
                body.OpenComponent<CytavanButton>(605);
                body.AddComponentParameter(606, "Text", _localizer["client_tour_start_btn"].Value);
                body.AddComponentParameter(607, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(608, "Variant", Variant.Filled);
                body.AddComponentParameter(609, "Color", Color.Primary);
                // The start button goes to TourStart. Moving through the tour steps happens in the
                // steps overlay below.
                body.AddComponentParameter(610, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourStart));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(611, value => _clientTourStartOverlay = (ClientTourOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(612, "\r\n\r\n                ");

            // Tour steps
            mainContent.OpenComponent<ClientTourOverlay>(613);
            mainContent.AddComponentParameter(614, "Class", "default-overlay");
            mainContent.AddComponentParameter(615, "EnableCloseButton", true);
            mainContent.AddComponentParameter(616, "OnSkip", EventCallback.Factory.Create(this, TourSkipClicked));
            mainContent.AddAttribute(617, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(618);
                body.AddComponentParameter(619, "Typo", Typo.h3);
                body.AddAttribute(620, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(621, "b");
                    text.AddAttribute(622, CssScope);
                    // The step title and text are read from properties of the steps overlay
                    // instance itself (_clientTourStepsOverlay.Title and Text). This overlay
                    // therefore renders content held by its own component, and the field must
                    // already hold the captured instance when this body renders.
                    text.AddContent(623, _clientTourStepsOverlay.Title);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(624, "\r\n                        <br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(625);
                body.AddComponentParameter(626, "Typo", Typo.inherit);
                body.AddAttribute(627, "ChildContent", new RenderFragment(text =>
                {
                    // A null step text becomes an empty string before it is wrapped in
                    // MarkupString, so a step without text renders an empty block.
                    text.AddContent(628, new MarkupString(_clientTourStepsOverlay.Text ?? string.Empty));
                }));
                body.CloseComponent();
                body.AddMarkupContent(629, "\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenElement(630, "div");
                body.AddAttribute(631, "class", "d-flex mt-6 gap-2 justify-space-between");
                body.AddAttribute(632, CssScope);
                body.OpenComponent<CytavanButton>(633);
                body.AddComponentParameter(634, "Text", _localizer["general_back_btn"].Value);
                body.AddComponentParameter(635, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(636, "Variant", Variant.Filled);
                body.AddComponentParameter(637, "Color", Color.Primary);
                // Back goes to TourGoToPrevious and Next to TourGoToNext, both always shown. The
                // space-between layout places them at the two ends with the optional Skip button
                // between them.
                body.AddComponentParameter(638, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourGoToPrevious));
                body.CloseComponent();
                // The Skip button between Back and Next appears only while _tourSkipVisible is
                // true. Its own sequence number, 639, lets Blazor add or remove it without
                // disturbing the Next button.
                if (_tourSkipVisible)
                {
                    body.OpenComponent<CytavanButton>(639);
                    body.AddComponentParameter(640, "Text", _localizer["client_tour_skip_txt"].Value);
                    body.AddComponentParameter(641, "TextColor", "var(--tertiary-btn-color)");
                    body.AddComponentParameter(642, "Variant", Variant.Outlined);
                    body.AddComponentParameter(643, "Color", Color.Surface);
                    body.AddComponentParameter(644, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourSkipClicked));
                    body.CloseComponent();
                }
                body.OpenComponent<CytavanButton>(645);
                body.AddComponentParameter(646, "Text", _localizer["general_btn_next"].Value);
                body.AddComponentParameter(647, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(648, "Variant", Variant.Filled);
                body.AddComponentParameter(649, "Color", Color.Primary);
                body.AddComponentParameter(650, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourGoToNext));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(651, value => _clientTourStepsOverlay = (ClientTourOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(652, "\r\n\r\n                ");

            // Tour skip
            mainContent.OpenComponent<ClientTourOverlay>(653);
            // The tour skip and tour ended overlays set neither EnableCloseButton nor OnSkip, so
            // they use whatever defaults ClientTourOverlay has for those parameters.
            mainContent.AddComponentParameter(654, "Class", "default-overlay");
            mainContent.AddAttribute(655, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(656);
                body.AddComponentParameter(657, "Typo", Typo.h3);
                body.AddAttribute(658, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(659, "b");
                    text.AddAttribute(660, CssScope);
                    text.AddContent(661, _localizer["client_tour_skip_overlay_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(662, "\r\n                        <br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(663);
                body.AddComponentParameter(664, "Typo", Typo.inherit);
                body.AddAttribute(665, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(666, new MarkupString(_localizer["client_tour_skip_overlay_text"].Value));
                }));
                body.CloseComponent();
                body.AddMarkupContent(667, "\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenElement(668, "div");
                body.AddAttribute(669, "class", "d-flex mt-6 gap-2 justify-center");
                body.AddAttribute(670, CssScope);
                body.OpenComponent<CytavanButton>(671);
                body.AddComponentParameter(672, "Text", _localizer["client_tour_skip_txt"].Value);
                body.AddComponentParameter(673, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(674, "Variant", Variant.Outlined);
                body.AddComponentParameter(675, "Color", Color.Surface);
                // On the skip confirmation, the outlined Skip button goes to TourClose and the
                // Resume button goes to TourGoToCurrent.
                body.AddComponentParameter(676, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourClose));
                body.CloseComponent();
                body.AddMarkupContent(677, "\r\n                            ");
                body.OpenComponent<CytavanButton>(678);
                body.AddComponentParameter(679, "Text", _localizer["client_tour_resume_btn"].Value);
                body.AddComponentParameter(680, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(681, "Variant", Variant.Filled);
                body.AddComponentParameter(682, "Color", Color.Primary);
                body.AddComponentParameter(683, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourGoToCurrent));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(684, value => _clientTourSkipOverlay = (ClientTourOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(685, "\r\n\r\n                ");

            // Tour ended
            mainContent.OpenComponent<ClientTourOverlay>(686);
            mainContent.AddComponentParameter(687, "Class", "default-overlay");
            mainContent.AddAttribute(688, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(689);
                body.AddComponentParameter(690, "Typo", Typo.h3);
                body.AddAttribute(691, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(692, "b");
                    text.AddAttribute(693, CssScope);
                    text.AddContent(694, _localizer["client_tour_overlay_11_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(695, "\r\n                        <br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(696);
                body.AddComponentParameter(697, "Typo", Typo.inherit);
                body.AddAttribute(698, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(699, new MarkupString(_localizer["client_tour_overlay_11_1_text"].Value));
                }));
                body.CloseComponent();
                // The achievement block on the tour-ended overlay, with an extra paragraph, a 150
                // by 150 icon and the achievement title, is emitted only when
                // _clientTourAchievement is not null. Without it the overlay goes straight from
                // the first text to the closing text.
                if (_clientTourAchievement is not null)
                {
                    body.AddMarkupContent(700, "<br b-7dj9185c21>\r\n                            <br b-7dj9185c21>\r\n                            ");
                    body.OpenComponent<CytavanPlainText>(701);
                    body.AddComponentParameter(702, "Typo", Typo.inherit);
                    body.AddAttribute(703, "ChildContent", new RenderFragment(text =>
                    {
                        text.AddContent(704, new MarkupString(_localizer["client_tour_overlay_11_2_text"].Value));
                    }));
                    body.CloseComponent();
                    body.AddMarkupContent(705, "\r\n                            ");
                    body.OpenComponent<MudStack>(706);
                    body.AddComponentParameter(707, "Row", true);
                    body.AddComponentParameter(708, "AlignItems", AlignItems.Center);
                    body.AddComponentParameter(709, "Justify", Justify.Center);
                    body.AddComponentParameter(710, "Spacing", 4);
                    body.AddAttribute(711, "ChildContent", new RenderFragment(stackContent =>
                    {
                        stackContent.OpenElement(712, "img");
                        stackContent.AddAttribute(713, "width", "150");
                        stackContent.AddAttribute(714, "height", "150");
                        stackContent.AddAttribute(715, "src", _clientTourAchievement.IconUri);
                        stackContent.AddAttribute(716, CssScope);
                        stackContent.CloseElement();
                        stackContent.AddMarkupContent(717, "\r\n                                ");
                        stackContent.OpenComponent<CytavanPlainText>(718);
                        stackContent.AddComponentParameter(719, "Typo", Typo.body2);
                        stackContent.AddAttribute(720, "ChildContent", new RenderFragment(text =>
                        {
                            text.OpenElement(721, "b");
                            text.AddAttribute(722, CssScope);
                            text.AddContent(723, _clientTourAchievement.Title);
                            text.CloseElement();
                        }));
                        stackContent.CloseComponent();
                    }));
                    body.CloseComponent();
                }
                body.AddMarkupContent(724, "<br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(725);
                body.AddComponentParameter(726, "Typo", Typo.inherit);
                body.AddAttribute(727, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(728, new MarkupString(_localizer["client_tour_overlay_11_3_text"].Value));
                }));
                body.CloseComponent();
                body.AddMarkupContent(729, "\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenElement(730, "div");
                body.AddAttribute(731, "class", "d-flex mt-6 gap-2 justify-center");
                body.AddAttribute(732, CssScope);
                body.OpenComponent<CytavanButton>(733);
                body.AddComponentParameter(734, "Text", _localizer["client_tour_restart_btn"].Value);
                body.AddComponentParameter(735, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(736, "Variant", Variant.Outlined);
                body.AddComponentParameter(737, "Color", Color.Surface);
                // Restart goes to TourRestart and Finish goes to TourClose, the same handler as
                // the Skip button on the skip confirmation.
                body.AddComponentParameter(738, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourRestart));
                body.CloseComponent();
                body.AddMarkupContent(739, "\r\n                            ");
                body.OpenComponent<CytavanButton>(740);
                body.AddComponentParameter(741, "Text", _localizer["client_tour_finish_tutorial_btn"].Value);
                body.AddComponentParameter(742, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(743, "Variant", Variant.Outlined);
                body.AddComponentParameter(744, "Color", Color.Surface);
                body.AddComponentParameter(745, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TourClose));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(746, value => _clientTourEndedOverlay = (ClientTourOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(747, "\r\n\r\n                ");

            // Voted on review site
            mainContent.OpenComponent<CytavanOverlay>(748);
            // Overlay shown after a vote on the review site. It displays _trustpilotAchievement's
            // icon and title, and those members are read whenever this body fragment is rendered.
            mainContent.AddComponentParameter(749, "EnableCloseButton", true);
            mainContent.AddComponentParameter(750, "Class", "default-overlay");
            mainContent.AddAttribute(751, "Body", new RenderFragment(body =>
            {
                body.OpenElement(752, "div");
                body.AddAttribute(753, "class", "d-flex flex-column justify-center align-center ");
                body.AddAttribute(754, CssScope);
                body.OpenComponent<MudText>(755);
                body.AddComponentParameter(756, "Typo", Typo.h3);
                body.AddComponentParameter(757, "Class", "mb-4");
                body.AddAttribute(758, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(759, "b");
                    text.AddAttribute(760, CssScope);
                    text.AddContent(761, _localizer["trustpilot_voted_overlay_header_txt"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(762, "\r\n\r\n                            ");
                body.OpenElement(763, "img");
                body.AddAttribute(764, "width", "150");
                body.AddAttribute(765, "height", "150");
                body.AddAttribute(766, "src", _trustpilotAchievement.IconUri);
                body.AddAttribute(767, CssScope);
                body.CloseElement();
                body.AddMarkupContent(768, "\r\n\r\n                            ");
                body.OpenComponent<CytavanPlainText>(769);
                body.AddComponentParameter(770, "Typo", Typo.body2);
                body.AddComponentParameter(771, "Class", "achievement-unlocked-overlay-title mt-5");
                body.AddAttribute(772, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(773, "b");
                    text.AddAttribute(774, CssScope);
                    text.AddContent(775, _trustpilotAchievement.Title);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(776, "\r\n                        ");
                body.OpenElement(777, "div");
                body.AddAttribute(778, "class", "d-flex mt-6 gap-3 justify-center");
                body.AddAttribute(779, CssScope);
                body.OpenComponent<CytavanButton>(780);
                body.AddComponentParameter(781, "Text", _localizer["general_ok_button_text"].Value);
                body.AddComponentParameter(782, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(783, "Variant", Variant.Outlined);
                body.AddComponentParameter(784, "Color", Color.Surface);
                // OK goes to CloseTrustpilotOverlay, and the second button goes to
                // GoToAchievements.
                body.AddComponentParameter(785, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseTrustpilotOverlay));
                body.CloseComponent();
                body.AddMarkupContent(786, "\r\n                            ");
                body.OpenComponent<CytavanButton>(787);
                body.AddComponentParameter(788, "Text", _localizer["see_achivements_btn"].Value);
                body.AddComponentParameter(789, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(790, "Variant", Variant.Filled);
                body.AddComponentParameter(791, "Color", Color.Primary);
                body.AddComponentParameter(792, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToAchievements));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(793, value => _votedOnTrustpilotOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(794, "\r\n\r\n                ");

            // Privacy policy update
            mainContent.OpenComponent<CytavanOverlay>(795);
            // The privacy update overlay has no close button, so only the acknowledge button
            // dismisses it. Opening it calls BlockTitleBarNavigation.
            mainContent.AddComponentParameter(796, "EnableCloseButton", false);
            mainContent.AddComponentParameter(797, "Class", "default-overlay privacy-updated-overlay");
            mainContent.AddComponentParameter(798, "OnOverlayOpen", EventCallback.Factory.Create(this, BlockTitleBarNavigation));
            mainContent.AddAttribute(799, "Body", new RenderFragment(body =>
            {
                body.OpenElement(800, "div");
                body.AddAttribute(801, "class", "d-flex flex-column justify-center align-center privacy-updated-overlay__info-text");
                body.AddAttribute(802, CssScope);
                body.OpenComponent<MudText>(803);
                body.AddComponentParameter(804, "Typo", Typo.h3);
                body.AddComponentParameter(805, "Class", "mb-4");
                body.AddAttribute(806, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(807, "b");
                    text.AddAttribute(808, CssScope);
                    text.AddContent(809, _localizer["privacy_policy_update_overlay_header_txt"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(810, "\r\n                            ");
                body.OpenComponent<MudText>(811);
                body.AddComponentParameter(812, "Typo", Typo.inherit);
                // A lowercase onclick attribute bound to PrivacyClick is placed on the text block.
                // Clicks anywhere inside the localized markup, including links it may contain,
                // reach that handler.
                body.AddComponentParameter(813, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrivacyClick));
                body.AddAttribute(814, "ChildContent", new RenderFragment(text =>
                {
                    // The localizer is called with one format argument, an empty string, before
                    // the result is inserted as raw HTML.
                    text.AddContent(815, new MarkupString(_localizer["privacy_policy_update_overlay_txt", string.Empty].Value));
                }));
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(816, "\r\n                        ");
                body.OpenElement(817, "div");
                body.AddAttribute(818, "class", "d-flex mt-6 gap-3 justify-center");
                body.AddAttribute(819, CssScope);
                body.OpenComponent<CytavanButton>(820);
                body.AddComponentParameter(821, "Text", _localizer["privacy_policy_update_overlay_btn_acknowlegde"].Value);
                body.AddComponentParameter(822, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(823, "Variant", Variant.Filled);
                body.AddComponentParameter(824, "Color", Color.Primary);
                // The only way out of this overlay is the acknowledge button, which goes to
                // ClosePrivacyPolicyUpdateOverlay.
                body.AddComponentParameter(825, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePrivacyPolicyUpdateOverlay));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(826, value => _privacyPolicyUpdateOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(827, "\r\n\r\n                ");

            // The rate-us overlay is declared with no parameters. Its content and behaviour live
            // in its own component, and this layout only keeps its instance in
            // _rateUsOnTrustpilotOverlay.
            mainContent.OpenComponent<RateUsOnTrustpilotOverlay>(828);
            mainContent.AddComponentReferenceCapture(829, value => _rateUsOnTrustpilotOverlay = (RateUsOnTrustpilotOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(830, "\r\n\r\n                ");

            // Survey start
            mainContent.OpenComponent<CytavanOverlay>(831);
            mainContent.AddComponentParameter(832, "EnableCloseButton", true);
            mainContent.AddComponentParameter(833, "Class", "default-overlay start-survey-overlay");
            mainContent.AddAttribute(834, "Body", new RenderFragment(body =>
            {
                body.OpenElement(835, "div");
                body.AddAttribute(836, "class", "d-flex flex-column justify-center align-center ");
                body.AddAttribute(837, CssScope);
                body.OpenComponent<CytavanPlainText>(838);
                body.AddComponentParameter(839, "Typo", Typo.h3);
                body.AddAttribute(840, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(841, "b");
                    text.AddAttribute(842, CssScope);
                    text.AddContent(843, _localizer["layout_survey_start_overlay_header_txt"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(844, "\r\n                            <br b-7dj9185c21>\r\n                            <br b-7dj9185c21>\r\n                            ");
                body.OpenComponent<CytavanPlainText>(845);
                body.AddComponentParameter(846, "Typo", Typo.inherit);
                body.AddAttribute(847, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(848, new MarkupString(_localizer["layout_survey_start_overlay_txt"].Value));
                }));
                body.CloseComponent();
                body.AddMarkupContent(849, "\r\n                            <br b-7dj9185c21>\r\n                            <br b-7dj9185c21>");
                body.CloseElement();
                body.AddMarkupContent(850, "\r\n                        ");
                body.OpenElement(851, "div");
                body.AddAttribute(852, "class", "d-flex gap-3 mt-2 justify-center");
                body.AddAttribute(853, CssScope);
                body.OpenComponent<CytavanButton>(854);
                body.AddComponentParameter(855, "Text", _localizer["trustpilot_rate_overlay_cancel_btn"].Value);
                body.AddComponentParameter(856, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(857, "Variant", Variant.Outlined);
                // The survey-start cancel button passes no Color, unlike the other outlined
                // buttons, and goes to CloseStartSurveyOverlay. Start goes to OpenSurveyOverlay.
                body.AddComponentParameter(858, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseStartSurveyOverlay));
                body.CloseComponent();
                body.AddMarkupContent(859, "\r\n\r\n                            ");
                body.OpenComponent<CytavanButton>(860);
                body.AddComponentParameter(861, "Text", _localizer["general_start_btn"].Value);
                body.AddComponentParameter(862, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(863, "Variant", Variant.Filled);
                body.AddComponentParameter(864, "Color", Color.Primary);
                body.AddComponentParameter(865, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSurveyOverlay));
                body.CloseComponent();
                body.CloseElement();
            }));
            mainContent.AddComponentReferenceCapture(866, value => _startSurveyOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(867, "\r\n\r\n                ");

            mainContent.OpenComponent<SurveyOverlay>(868);
            // The main survey overlay reports closing with a VoucherDto, which is passed to
            // OpenSurveyCompletedOverlay. That method fills the data the completion overlay reads.
            mainContent.AddComponentParameter(869, "OnOverlayClose", EventCallback.Factory.Create<VoucherDto>(this, OpenSurveyCompletedOverlay));
            mainContent.AddComponentReferenceCapture(870, value => _surveyOverlay = (SurveyOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(871, "\r\n\r\n                ");

            // A second SurveyOverlay instance is kept in _skinSurveyOverlay. It has no close
            // callback, so closing it never leads to the completion overlay.
            mainContent.OpenComponent<SurveyOverlay>(872);
            mainContent.AddComponentReferenceCapture(873, value => _skinSurveyOverlay = (SurveyOverlay)value);
            mainContent.CloseComponent();
            mainContent.AddMarkupContent(874, "\r\n\r\n                ");

            // Survey completed
            mainContent.OpenComponent<CytavanOverlay>(875);
            mainContent.AddComponentParameter(876, "EnableCloseButton", true);
            mainContent.AddComponentParameter(877, "Class", "default-overlay");
            mainContent.AddAttribute(878, "Body", new RenderFragment(body =>
            {
                body.OpenComponent<CytavanPlainText>(879);
                body.AddComponentParameter(880, "Typo", Typo.h3);
                body.AddAttribute(881, "ChildContent", new RenderFragment(text =>
                {
                    text.OpenElement(882, "b");
                    text.AddAttribute(883, CssScope);
                    text.AddContent(884, _localizer["survey_completed_overlay_header"].Value);
                    text.CloseElement();
                }));
                body.CloseComponent();
                body.AddMarkupContent(885, "\r\n                        <br b-7dj9185c21>\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenComponent<CytavanPlainText>(886);
                body.AddComponentParameter(887, "Typo", Typo.inherit);
                body.AddAttribute(888, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(889, new MarkupString(_localizer["survey_completed_overlay_text_one"].Value));
                }));
                body.CloseComponent();
                // The voucher-code paragraph needs a non-null _surveyVoucher whose Code is not
                // null, empty or whitespace. For example, a voucher with Code "  " skips this
                // paragraph, but the show-voucher button below still appears, because that check
                // only tests for null.
                if (_surveyVoucher is not null && !string.IsNullOrWhiteSpace(_surveyVoucher.Code))
                {
                    body.AddMarkupContent(890, "<br b-7dj9185c21>\r\n                            <br b-7dj9185c21>\r\n                            ");
                    body.OpenComponent<CytavanPlainText>(891);
                    body.AddComponentParameter(892, "Typo", Typo.inherit);
                    body.AddAttribute(893, "ChildContent", new RenderFragment(text =>
                    {
                        // The voucher code is passed as the format argument of the localized text,
                        // and the result is inserted as raw HTML.
                        text.AddContent(894, new MarkupString(_localizer["survey_completed_overlay_text_two", _surveyVoucher.Code].Value));
                    }));
                    body.CloseComponent();
                }
                // When a survey achievement exists, its text, icon and title are shown. Otherwise
                // two line breaks take the place of that block, so the closing text keeps similar
                // spacing.
                if (_surveyAchievement is not null)
                {
                    body.AddMarkupContent(895, "<br b-7dj9185c21>\r\n                            <br b-7dj9185c21>\r\n                            ");
                    body.OpenComponent<CytavanPlainText>(896);
                    body.AddComponentParameter(897, "Typo", Typo.inherit);
                    body.AddAttribute(898, "ChildContent", new RenderFragment(text =>
                    {
                        text.AddContent(899, new MarkupString(_localizer["survey_completed_overlay_text_three"].Value));
                    }));
                    body.CloseComponent();
                    body.AddMarkupContent(900, "\r\n                            ");
                    body.OpenComponent<MudStack>(901);
                    body.AddComponentParameter(902, "Row", true);
                    body.AddComponentParameter(903, "AlignItems", AlignItems.Center);
                    body.AddComponentParameter(904, "Justify", Justify.Center);
                    body.AddComponentParameter(905, "Spacing", 4);
                    body.AddAttribute(906, "ChildContent", new RenderFragment(stackContent =>
                    {
                        stackContent.OpenElement(907, "img");
                        stackContent.AddAttribute(908, "width", "150");
                        stackContent.AddAttribute(909, "height", "150");
                        stackContent.AddAttribute(910, "src", _surveyAchievement.IconUri);
                        stackContent.AddAttribute(911, CssScope);
                        stackContent.CloseElement();
                        stackContent.AddMarkupContent(912, "\r\n                                ");
                        stackContent.OpenComponent<CytavanPlainText>(913);
                        stackContent.AddComponentParameter(914, "Typo", Typo.body2);
                        stackContent.AddAttribute(915, "ChildContent", new RenderFragment(text =>
                        {
                            text.OpenElement(916, "b");
                            text.AddAttribute(917, CssScope);
                            text.AddContent(918, _surveyAchievement.Title);
                            text.CloseElement();
                        }));
                        stackContent.CloseComponent();
                    }));
                    body.CloseComponent();
                }
                else
                {
                    body.AddMarkupContent(919, "<br b-7dj9185c21>\r\n                            <br b-7dj9185c21>");
                }
                body.OpenComponent<CytavanPlainText>(920);
                body.AddComponentParameter(921, "Typo", Typo.inherit);
                body.AddAttribute(922, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(923, new MarkupString(_localizer["survey_completed_overlay_end_text"].Value));
                }));
                body.CloseComponent();
                body.AddMarkupContent(924, "\r\n                        <br b-7dj9185c21>\r\n                        ");
                body.OpenElement(925, "div");
                body.AddAttribute(926, "class", "d-flex mt-6 gap-2 justify-center");
                body.AddAttribute(927, CssScope);
                body.OpenComponent<CytavanButton>(928);
                body.AddComponentParameter(929, "Text", _localizer["general_close_btn_txt"].Value);
                body.AddComponentParameter(930, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(931, "Variant", Variant.Outlined);
                body.AddComponentParameter(932, "Color", Color.Surface);
                // Close binds to _surveyCompletedOverlay.CloseAsync, using the instance captured
                // for this same overlay on an earlier render.
                body.AddComponentParameter(933, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _surveyCompletedOverlay.CloseAsync));
                body.CloseComponent();
                // The show-voucher button appears whenever _surveyVoucher is not null, whatever
                // its Code holds, and goes to GoToPremiumTab.
                if (_surveyVoucher is not null)
                {
                    body.OpenComponent<CytavanButton>(934);
                    body.AddComponentParameter(935, "Text", _localizer["survey_completed_overlay_show_voucher_btn"].Value);
                    body.AddComponentParameter(936, "TextColor", "var(--primary-btn-color)");
                    body.AddComponentParameter(937, "Variant", Variant.Filled);
                    body.AddComponentParameter(938, "Color", Color.Primary);
                    body.AddComponentParameter(939, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPremiumTab));
                    body.CloseComponent();
                }
                body.CloseElement();
            }));
            // Capturing the completion overlay in _surveyCompletedOverlay lets
            // OpenSurveyCompletedOverlay and this overlay's own Close button reach it.
            mainContent.AddComponentReferenceCapture(940, value => _surveyCompletedOverlay = (CytavanOverlay)value);
            mainContent.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
