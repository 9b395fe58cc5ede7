/*
 * Renders the achievements page for a signed-in user. It fetches the achievement list from the
 * achievement service and builds avatar-frame groups from the achievements that carry a frame
 * image. It then draws the header, the shown achievements, the frames, the full list and two
 * overlays. OnParametersSetAsync and AuthProviderOnUserUpdated build _achievementFrameGroups in
 * the same way, and the second one reruns it with the new user each time the authentication
 * provider raises OnUserUpdated. Frames for certain fixed achievement ids get a set level and
 * name, and those branches also overwrite fields on the achievement objects that the full list
 * displays. OnAfterRender subscribes to user updates and may open one overlay on the first render,
 * and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Achievements;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.User;
using MudBlazor;

namespace Cytavan.Client.Pages.AchievementPages
{
    [Authorize]
    [Route("/achievements")]
    public class AchievementOverview : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute to each element this component renders, including inside the
        /// raw help-icon markup, so that stylesheet rules scoped to this attribute reach those
        /// elements.
        /// </summary>
        private const string CssScope = "b-bpyk9ib781";

        [Inject]
        private IStringLocalizer _localizer { get; init; }
        [Inject]
        private IAchievementService _achievementService { get; init; }
        [Inject]
        private CytavanClientAuthenticationStateProvider _authProvider { get; init; }
        [Inject]
        private SyncDataService _dataService { get; init; }
        [Inject]
        private UserProfileStorageService _profileService { get; init; }
        /// <summary>
        /// Assigned by the reference capture at the end of BuildRenderTree, so it stays null until
        /// the first render has completed; only OnAfterRender and event handlers may rely on it.
        /// </summary>
        private AchievementInfoOverlay _achievementInfoOverlay;
        private AchievementPremiumExpiredOverlay _achievementPremiumExpiredOverlay;
        /// <summary>
        /// Supplied by an ancestor under the cascading name "CurrentUser". Frame building is
        /// skipped while it is null, but BuildRenderTree reads its AccountType directly.
        /// </summary>
        [CascadingParameter(Name = "CurrentUser")]
        public UserDto CurrentUser { get; set; }
        /// <summary>
        /// These same achievement objects are passed to CytavanSelectedAchievements,
        /// CytavanAchievements and every AchievementFrameModel, so edits made through a frame show
        /// up in all of them. When this is null, the page renders a loading spinner instead of the
        /// full list.
        /// </summary>
        private List<AchievementDto> _achievements = new();
        /// <summary>
        /// Each inner list holds the frames of one AchievementGroup value, in the order of the
        /// fetched list; each inner list is rendered as one frame component.
        /// </summary>
        private List<List<AchievementFrameModel>> _achievementFrameGroups = new();

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Runs on every parameter set, so a new cascading CurrentUser fetches the list again
            // and replaces the achievement objects.
            _achievements = await _achievementService.GetAchievementOverviewAsync();

            // With no user, no frames are computed and _achievementFrameGroups keeps its previous
            // value, which is empty on the first run.
            if (CurrentUser is not null)
            {
                // Only achievements with a non-blank FrameUri become frames. Those with a null
                // AchievementGroup share one null-keyed group, and groups follow the order in
                // which each key first appears. A frame is selected when the user's AvatarFrameUri
                // contains that frame's URI as a substring.
                _achievementFrameGroups = _achievements.Where(x => !string.IsNullOrWhiteSpace(x.FrameUri)).GroupBy(x => x.AchievementGroup).Select(x => x.Select(ag => new AchievementFrameModel
                {
                    IsSelected = ag.FrameUri is not null && CurrentUser.AvatarFrameUri is not null && CurrentUser.AvatarFrameUri.Contains(ag.FrameUri),
                    Achievement = ag
                }).ToList()).ToList();
                
                foreach (List<AchievementFrameModel> frameGroup in _achievementFrameGroups)
                {
                    foreach (AchievementFrameModel frame in frameGroup)
                    {
                        if (frame.Achievement.IsMultilevel)
                        {
                            // Takes the highest unlocked level in the same group, capped at this
                            // frame's own level. For example, with levels 1 and 2 unlocked, a
                            // level 3 frame gets 2 and a level 1 frame gets 1. With nothing
                            // unlocked, FirstOrDefault yields null, which becomes 0.
                            frame.CurrentLevel = Math.Min(_achievements.Where(x => x.AchievementGroup == frame.Achievement.AchievementGroup && x.IsUnlocked).OrderByDescending(x => x.AchievementLevel).Select(x => x.AchievementLevel)
                                .FirstOrDefault().GetValueOrDefault(), frame.Achievement.AchievementLevel.GetValueOrDefault());
                            // A multilevel achievement without a group keeps a null FrameName.
                            if (frame.Achievement.AchievementGroup.HasValue)
                            {
                                frame.FrameName = ((AchievementGroups)frame.Achievement.AchievementGroup.Value).GetFullName() + "_frame_name";
                            }
                        }
                        else if (AchievementConstants.LegacyAchievementIds.Contains(frame.Achievement.Id))
                        {
                            frame.CurrentLevel = 1;
                            frame.FrameName = "legacy_frame_name";
                            // This writes to the same achievement objects held in _achievements
                            // and passed to CytavanAchievements, so the level of 1 shows there as
                            // well until the list is fetched again. A legacy frame always gets
                            // level 1, unlocked or not.
                            frame.Achievement.AchievementLevel = 1;
                        }
                        else if (frame.Achievement.Id == AchievementConstants.RateUsOnTrustpilotId)
                        {
                            // One-level frame: level 1 once unlocked, otherwise 0.
                            // AchievementLevel is forced to 1 on the shared object, as in the
                            // legacy branch.
                            frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                            frame.FrameName = "trustpilot_frame_name";
                            frame.Achievement.AchievementLevel = 1;
                        }
                        else if (frame.Achievement.Id == AchievementConstants.WinterIsComingId)
                        {
                            frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                            frame.FrameName = "holiday_2024_frame_name";
                            frame.Achievement.AchievementLevel = 1;
                        }
                        else if (frame.Achievement.Id == AchievementConstants.BossFightSurveyId)
                        {
                            frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                            frame.FrameName = "boss_fight_survey_frame_name";
                            frame.Achievement.AchievementLevel = 1;
                            // While this achievement is locked, its shared description is replaced
                            // with a localized hidden text, which the full list then shows as
                            // well.
                            if (!frame.Achievement.IsUnlocked)
                            {
                                frame.Achievement.Description = _localizer["hidden_achievement_txt2"];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Work is done only on the first render, because the overlay references are captured
        /// during render and are null before it. The subscription here is paired with the removal
        /// in Dispose.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                _authProvider.OnUserUpdated += AuthProviderOnUserUpdated!;
                var userProfile = await _profileService.LoadAsync(includeFiles: true);
                // The premium-expired overlay takes precedence. It is shown to free accounts that
                // were premium before and have not opted out; otherwise the info overlay opens if
                // it has not been seen yet, so at most one overlay opens per visit.
                if (CurrentUser?.AccountType == AccountTypes.Free && userProfile.HasBeenPremium && !userProfile.DontShowPremiumExpiredOverlay)
                {
                    await _achievementPremiumExpiredOverlay.OpenAsync();
                    // Needed because this runs after rendering, where a changed state is not
                    // picked up automatically.
                    StateHasChanged();
                }
                else
                {
                    var data = await _dataService.LoadAsync(includeFiles: true);
                    if (!data.HasSeenAchievementsInfoOverlay)
                    {
                        await _achievementInfoOverlay.OpenAsync();
                        StateHasChanged();
                    }
                }
            }
            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Raised by the authentication provider outside the render cycle. It rebuilds the frames
        /// from the already fetched _achievements without fetching again, then calls
        /// StateHasChanged so the new selection and levels are drawn.
        /// </summary>
        private void AuthProviderOnUserUpdated(object source, UserDto user)
        {
            // Unlike OnParametersSetAsync, this path does not check the user for null; the new
            // user replaces the cascading value locally until the next parameter set.
            CurrentUser = user;
            _achievementFrameGroups = _achievements.Where(x => !string.IsNullOrWhiteSpace(x.FrameUri)).GroupBy(x => x.AchievementGroup).Select(x => x.Select(ag => new AchievementFrameModel
            {
                IsSelected = ag.FrameUri is not null && CurrentUser.AvatarFrameUri is not null && CurrentUser.AvatarFrameUri.Contains(ag.FrameUri),
                Achievement = ag
            }).ToList()).ToList();
            foreach (List<AchievementFrameModel> frameGroup in _achievementFrameGroups)
            {
                foreach (AchievementFrameModel frame in frameGroup)
                {
                    if (frame.Achievement.IsMultilevel)
                    {
                        frame.CurrentLevel = Math.Min(_achievements.Where(x => x.AchievementGroup == frame.Achievement.AchievementGroup && x.IsUnlocked).OrderByDescending(x => x.AchievementLevel).Select(x => x.AchievementLevel)
                            .FirstOrDefault().GetValueOrDefault(), frame.Achievement.AchievementLevel.GetValueOrDefault());
                        if (frame.Achievement.AchievementGroup.HasValue)
                        {
                            frame.FrameName = ((AchievementGroups)frame.Achievement.AchievementGroup.Value).GetFullName() + "_frame_name";
                        }
                    }
                    else if (AchievementConstants.LegacyAchievementIds.Contains(frame.Achievement.Id))
                    {
                        frame.CurrentLevel = 1;
                        frame.FrameName = "legacy_frame_name";
                        frame.Achievement.AchievementLevel = 1;
                    }
                    else if (frame.Achievement.Id == AchievementConstants.RateUsOnTrustpilotId)
                    {
                        frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                        frame.FrameName = "trustpilot_frame_name";
                        frame.Achievement.AchievementLevel = 1;
                    }
                    else if (frame.Achievement.Id == AchievementConstants.WinterIsComingId)
                    {
                        frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                        frame.FrameName = "holiday_2024_frame_name";
                        frame.Achievement.AchievementLevel = 1;
                    }
                    else if (frame.Achievement.Id == AchievementConstants.BossFightSurveyId)
                    {
                        frame.CurrentLevel = frame.Achievement.IsUnlocked ? 1 : 0;
                        frame.FrameName = "boss_fight_survey_frame_name";
                        frame.Achievement.AchievementLevel = 1;
                        if (!frame.Achievement.IsUnlocked)
                        {
                            frame.Achievement.Description = _localizer["hidden_achievement_txt2"];
                        }
                    }
                }
            }
            StateHasChanged();
        }

        /// <summary>
        /// Only replaces the achievement list. The frame groups keep the previous objects until
        /// OnParametersSetAsync or a user update rebuilds them, and no render is requested here.
        /// </summary>
        public async Task SelectAchievementAsync()
        {
            _achievements = await _achievementService.GetAchievementOverviewAsync();
        }

        /// <summary>
        /// Bound to the help icon click, so the info overlay can be reopened at any time, whatever
        /// the stored seen flag says.
        /// </summary>
        private async void OpenAchievementInfoOverlay()
        {
            await _achievementInfoOverlay.OpenAsync();
        }

        /// <summary>
        /// Unsubscribing keeps the provider from holding on to this page or calling into it after
        /// the page is gone.
        /// </summary>
        public void Dispose()
        {
            _authProvider.OnUserUpdated -= AuthProviderOnUserUpdated!;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Renders the window title, then the header row with the help icon and shown achievements,
        /// then the avatar-frame section, then the full list or a spinner. Both overlays come last,
        /// so their references exist by the time OnAfterRender runs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["achievement_title_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "achievements-overview");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "header-with-selected-achievements d-flex");
            builder.AddAttribute(8, CssScope);

            builder.OpenComponent<MudText>(9);
            builder.AddComponentParameter(10, "Typo", Typo.h2);
            builder.AddComponentParameter(11, "Class", "mt-1");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(13, "b");
                content.AddAttribute(14, CssScope);
                content.AddContent(15, (string)_localizer["your_achievements_header_txt"]);
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(17, "div");
            // The click callback is created against this component, so the framework re-renders it
            // after OpenAchievementInfoOverlay is invoked.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAchievementInfoOverlay));
            builder.AddAttribute(19, CssScope);
            builder.AddMarkupContent(20, "<div class=\"help-icon\" " + CssScope + "></div>");
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "selected-achievements-container");
            builder.AddAttribute(24, CssScope);

            builder.OpenComponent<CytavanPlainText>(25);
            builder.AddComponentParameter(26, "Typo", Typo.body2);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(28, (string)_localizer["your_shown_achievements"]);
            }));
            builder.CloseComponent();

            // The shown-achievements block is omitted entirely while the list is null.
            if (_achievements != null)
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "main-section");
                builder.AddAttribute(31, CssScope);
                builder.OpenComponent<CytavanSelectedAchievements>(32);
                builder.AddComponentParameter(33, "Achievements", _achievements);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "avatar-frames-with-title");
            builder.AddAttribute(37, CssScope);

            builder.OpenComponent<CytavanPlainText>(38);
            builder.AddComponentParameter(39, "Typo", Typo.body2);
            builder.AddComponentParameter(40, "Class", "title-color");
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(42, (string)_localizer["avatar_frames"]);
            }));
            builder.CloseComponent();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "avatar-frames-container d-flex");
            builder.AddAttribute(46, CssScope);

            builder.OpenElement(47, "div");
            // Free accounts get an extra " disabled" class on the frame background.
            builder.AddAttribute(48, "class", "avatar-frames-container-background " + (CurrentUser.AccountType == AccountTypes.Free ? " disabled" : null));
            builder.AddAttribute(49, CssScope);
            builder.CloseElement();

            if (_achievementFrameGroups != null)
            {
                // The same sequence numbers are reused for every group inside the loop. Free
                // accounts get the locked frame component, and all others get the selectable one.
                foreach (List<AchievementFrameModel> frameGroup in _achievementFrameGroups)
                {
                    if (CurrentUser.AccountType == AccountTypes.Free)
                    {
                        builder.OpenComponent<CytavanAchievementLockedFrame>(50);
                        builder.AddComponentParameter(51, "AchievementFrames", frameGroup);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<CytavanAchievementFrame>(52);
                        builder.AddComponentParameter(53, "AchievementFrames", frameGroup);
                        builder.CloseComponent();
                    }
                }
            }

            // The premium button linking to /pricing appears only for free accounts, next to their
            // locked frames.
            if (CurrentUser.AccountType == AccountTypes.Free)
            {
                builder.OpenComponent<CytavanButton>(54);
                builder.AddComponentParameter(55, "Text", (string)_localizer["premium_btn"]);
                builder.AddComponentParameter(56, "TextColor", "var(--premium-btn-color)");
                builder.AddComponentParameter(57, "Padding", "0 40px");
                builder.AddComponentParameter(58, "IconClass", "crown-icon");
                builder.AddComponentParameter(59, "IsClient", true);
                builder.AddComponentParameter(60, "Variant", Variant.Filled);
                builder.AddComponentParameter(61, "Color", Color.Secondary);
                builder.AddComponentParameter(62, "Class", "mt-1");
                builder.AddComponentParameter(63, "DivClass", "get-premium-btn");
                builder.AddComponentParameter(64, "Href", "/pricing");
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();

            // The full list receives the same objects that the frame branches modified, so forced
            // levels and hidden descriptions appear here too.
            if (_achievements != null)
            {
                builder.OpenComponent<CytavanAchievements>(65);
                builder.AddComponentParameter(66, "Achievements", _achievements);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "mt-12 py-13 achievements-overview__loading");
                builder.AddAttribute(69, CssScope);
                builder.OpenComponent<CytavanLoading>(70);
                builder.AddComponentParameter(71, "Size", 35);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Both overlays are always part of the tree; they only open through OpenAsync calls
            // made in OnAfterRender or from the help icon.
            builder.OpenComponent<AchievementInfoOverlay>(72);
            builder.AddComponentReferenceCapture(73, value => _achievementInfoOverlay = (AchievementInfoOverlay)value);
            builder.CloseComponent();

            builder.OpenComponent<AchievementPremiumExpiredOverlay>(75);
            builder.AddComponentReferenceCapture(76, value => _achievementPremiumExpiredOverlay = (AchievementPremiumExpiredOverlay)value);
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
