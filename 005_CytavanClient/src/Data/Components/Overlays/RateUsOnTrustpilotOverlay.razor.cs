/*
 * Asks the signed-in user to rate the app on Trustpilot in an overlay with explanatory text, a
 * privacy notice link, a dismiss button and a rate button that opens the user's invitation link.
 * DisplayPreconditionAsync gates the overlay on the current user, the client tour state and two
 * day-based intervals stored in the profile. Each positive check increments a display counter and
 * stamps the display time. That counter decides whether the dismiss button offers a permanent
 * opt-out, which DoNotShowClicked sends to the account service. OnInitializedAsync loads the
 * ratings count and invitation link once for rendering.
 */
using System.Globalization;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Interfaces;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Maui.ApplicationModel;

namespace Cytavan.Client.Data.Components.Overlays
{
    
    public class RateUsOnTrustpilotOverlay : ComponentBase, ICytavanOverlay
    {
        /// <summary>
        /// Starts as an unrendered placeholder so OpenAsync and CloseAsync have a target before the
        /// first render. The reference capture in BuildRenderTree replaces it with the rendered
        /// overlay.
        /// </summary>
        private CytavanOverlay _overlay = new();
        /// <summary>
        /// Set by UpdateDoNotShowAgainCounter. It switches the dismiss button's label and decides
        /// whether clicking that button sends the opt-out to the account service.
        /// </summary>
        private bool _doNotShowAgainVisible = false;
        
        private bool _initDone = false;

        private string _trustpilotInvitationLink;

        private string _trustpilotNumberOfRatings;

        [Inject]
        private IAccountClientService _accountService { get; set; }

        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private ClientTourService _clientTourService { get; init; }

        [Inject]
        private CytavanClientAuthenticationStateProvider _authProvider { get; init; }

        [Inject]
        private UserProfileStorageService _profileService { get; init; }

        [Inject]
        private SyncDataService _dataService { get; init; }

        public async Task OpenAsync()
        {
            await _overlay.OpenAsync();
            StateHasChanged();
        }
        public async Task CloseAsync()
        {
            await _overlay.CloseAsync();
        }

        /// <summary>
        /// Every condition must hold: a current user exists and has not opted out, the profile's
        /// DontShowClientTour flag is set, no tour is running, and both the first-login delay and
        /// the pause since the last display have elapsed. Only dates are compared, not times. With
        /// a last display at 23:00 on the 1st and a pause of 7 days, the overlay qualifies from
        /// 00:00 UTC on the 8th.
        /// </summary>
        public async Task<bool> DisplayPreconditionAsync()
        {
            var profile = await _profileService.LoadAsync(true);

            // The null check comes first so the short-circuiting && never reads DontShowTrustpilot
            // from a missing user.
            var showOverlay = CytavanClientAuthenticationStateProvider.CurrentUser != null &&
                              !CytavanClientAuthenticationStateProvider.CurrentUser.DontShowTrustpilot &&
                              profile.DontShowClientTour &&
                              !_clientTourService.IsUserOnTour &&
                              profile.FirstClientLogin.AddDays(TrustpilotConstants.FirstDisplayAfterDays).Date <=
                              DateTime.UtcNow.Date &&
                              profile.LastTimeTrustpilotOverlayShown.AddDays(TrustpilotConstants.PauseDisplayDays).Date <=
                              DateTime.UtcNow.Date;

            // Counting happens here, not in OpenAsync. A positive check is therefore recorded as a
            // display and restarts the pause even if the overlay is not opened afterwards.
            if (showOverlay) { await UpdateDoNotShowAgainCounter(); }

            return showOverlay;
        }

        protected override async Task OnInitializedAsync()
        {
            // Guards against a second run on the same instance, which would reload data and save
            // the profile again.
            if (_initDone) return;

            var localDb = await _dataService.LoadAsync(true);

            var profile = await _profileService.LoadAsync(true);

            // The ratings count stays null when the sync data has none, and rendering then
            // substitutes a fixed fallback value.
            if (localDb.Data?.TruspilotRating?.NumberOfRatings is not null)
            {
                _trustpilotNumberOfRatings = localDb.Data!.TruspilotRating!.NumberOfRatings;
            }

            // A link from the current user overwrites the stored one. Otherwise the link saved in
            // the profile earlier is kept, so the rate button still receives a link when the user
            // object lacks one.
            if (!string.IsNullOrEmpty(CytavanClientAuthenticationStateProvider.CurrentUser?.TrustpilotInvitationLink))
            {
                profile.TrustpilotInvitationLink =
                    CytavanClientAuthenticationStateProvider.CurrentUser.TrustpilotInvitationLink;
            }

            _trustpilotInvitationLink = profile.TrustpilotInvitationLink;

            await _profileService.SaveAsync(profile);

            await base.OnInitializedAsync();

            _initDone = true;
        }

        /// <summary>
        /// Reloads the profile instead of reusing the precondition's copy, then increments the
        /// counter and saves. With TimesDontShowButtonHidden at 2, the first and second displays
        /// keep the plain cancel button, and the third display, where the count becomes 3, offers
        /// the permanent opt-out.
        /// </summary>
        private async Task UpdateDoNotShowAgainCounter()
        {
            var profile = await _profileService.LoadAsync(true);

            profile.TimesTrustpilotOverlayShown++;
            profile.LastTimeTrustpilotOverlayShown = DateTime.UtcNow;

            _doNotShowAgainVisible = profile.TimesTrustpilotOverlayShown > TrustpilotConstants.TimesDontShowButtonHidden;

            await _profileService.SaveAsync(profile);
        }

        /// <summary>
        /// Closes the overlay first in every case. Only when the opt-out is offered does it ask the
        /// account service to set the flag. If a user comes back, it is handed to the
        /// authentication provider and becomes the current user that DisplayPreconditionAsync
        /// reads. A null result leaves the current user unchanged.
        /// </summary>
        private async Task DoNotShowClicked()
        {
            await _overlay.CloseAsync();
            if (_doNotShowAgainVisible)
            {
                var updatedUser = await _accountService.SetFlagOnUserAsync(true);

                if (updatedUser != null)
                {
                    await _authProvider.UpdateCurrentUser(updatedUser);
                }
            }
        }

        /// <summary>
        /// Looks for a PDF named after the current UI culture under wwwroot\privacy in the working
        /// directory, for example de-DE.pdf. It falls back to en.pdf and does nothing when neither
        /// file exists. An existing file is passed to the MAUI Launcher as a file URI for the
        /// system to open.
        /// </summary>
        private static async Task PrivacyClick()
        {
            var culture = CultureInfo.CurrentUICulture.Name;

            var path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\" + culture + ".pdf");

            if (!File.Exists(path))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\en.pdf");
            }

            if (File.Exists(path))
            {
                await Launcher.OpenAsync($"file://{path}");
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanOverlay>(0);
            builder.AddComponentParameter(1, "EnableCloseButton", true);
            builder.AddComponentParameter(2, "Class", "default-overlay trustpilot-overlay");
            builder.AddComponentParameter(3, "Body", (RenderFragment)(body =>
            {
                body.OpenElement(4, "div");
                body.AddAttribute(5, "class", "d-flex flex-column justify-center align-center ");
                body.OpenComponent<MudText>(6);
                body.AddComponentParameter(7, "Typo", Typo.h3);
                body.AddComponentParameter(8, "Class", "mb-4");
                body.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(10, "b");
                    content.AddContent(11, _localizer["trustpilot_rate_overlay_header_txt"].Value);
                    content.CloseElement();
                }));
                body.CloseComponent();
                body.OpenComponent<MudText>(12);
                body.AddComponentParameter(13, "Typo", Typo.inherit);
                body.AddComponentParameter(14, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(15, _localizer["trustpilot_rate_overlay_txt1"].Value);
                }));
                body.CloseComponent();
                body.OpenComponent<MudText>(16);
                body.AddComponentParameter(17, "Typo", Typo.inherit);
                body.AddComponentParameter(18, "Class", "mb-4");
                body.AddComponentParameter(19, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(20, _localizer["trustpilot_rate_overlay_txt2"].Value);
                }));
                body.CloseComponent();
                body.OpenComponent<MudText>(21);
                body.AddComponentParameter(22, "Typo", Typo.inherit);
                body.AddComponentParameter(23, "Class", "mb-4");
                body.AddComponentParameter(24, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(25, _localizer["trustpilot_rate_overlay_txt3"].Value);
                }));
                body.CloseComponent();
                body.OpenComponent<MudText>(26);
                body.AddComponentParameter(27, "Typo", Typo.inherit);
                body.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(PrivacyClick)));
                body.AddComponentParameter(29, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(30, new MarkupString(_localizer["trustpilot_rate_overlay_txt4"].Value));
                }));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(31, "div");
                body.AddAttribute(32, "class", "d-flex mt-6 gap-3 justify-center");
                body.OpenComponent<CytavanButton>(33);
                // The opt-out label appears only after the display counter has passed the
                // threshold. The click handler checks the same field, so the label and the
                // behaviour stay in step.
                body.AddComponentParameter(34, "Text", (_doNotShowAgainVisible
                    ? _localizer["trustpilot_rate_overlay_do_not_ask_btn"]
                    : _localizer["trustpilot_rate_overlay_cancel_btn"]).Value);
                body.AddComponentParameter(35, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(36, "Variant", Variant.Outlined);
                body.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoNotShowClicked)));
                body.CloseComponent();
                body.OpenComponent<CytavanButton>(38);
                body.AddComponentParameter(39, "Text", _localizer["trustpilot_rate_overlay_rate_btn"].Value);
                body.AddComponentParameter(40, "TextColor", "var(--primary-btn-color)");
                body.AddComponentParameter(41, "Variant", Variant.Filled);
                body.AddComponentParameter(42, "Color", Color.Primary);
                // Links to the invitation link loaded in OnInitializedAsync and also closes the
                // overlay on click.
                body.AddComponentParameter(43, "Href", _trustpilotInvitationLink);
                body.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CloseAsync)));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(45, "div");
                body.AddAttribute(46, "class", "trustpilot d-flex align-center justify-center mt-8");
                body.OpenElement(47, "a");
                body.AddAttribute(48, "class", "d-flex justify-center align-center");
                body.AddAttribute(49, "href", _localizer["footer_trustpilot_link"].Value);
                body.AddAttribute(50, "target", "_blank");
                body.OpenElement(51, "p");
                body.AddAttribute(52, "class", "trustpilot__text");
                // The ratings count is passed as a format argument to the localized string, and
                // the fixed fallback value is used when none was loaded.
                body.AddContent(53, _localizer["trustpilot_rate_overlay_fake_widget_txt", _trustpilotNumberOfRatings ?? "4174"].Value);
                body.CloseElement();
                body.OpenComponent<MudImage>(54);
                body.AddComponentParameter(55, "Class", "ml-3 mb-1");
                body.AddComponentParameter(56, "Src", "/images/trustpilot/trustpilot_brandmark.webp");
                body.AddComponentParameter(57, "Width", (int?)100);
                body.CloseComponent();
                body.CloseElement();
                body.CloseElement();
            }));
            // Replaces the placeholder created at field initialization, so later OpenAsync and
            // CloseAsync calls act on the overlay that is actually on screen.
            builder.AddComponentReferenceCapture(58, value => _overlay = (CytavanOverlay)value);
            builder.CloseComponent();
        }
    }
}
