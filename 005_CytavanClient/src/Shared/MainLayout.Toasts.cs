using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Achievements;
using Cytavan.Models.Banners;
using Cytavan.Models.Enums;
using Cytavan.Models.Notifications;
using Cytavan.Models.User;
using Microsoft.AspNetCore.Components.Web;
using Cytavan.Client.Pages;

#if WINDOWS
using Windows;
using Windows.UI.ViewManagement;
#endif

namespace Cytavan.Client.Shared;

public partial class MainLayout : LayoutComponentBase, IAsyncDisposable
{
    #region Properties
    public List<BannerDto> Banners { get; private set; } = [];

    private string _previousLocation = string.Empty;
    private string _location = string.Empty;
    private string _backgroundStyle = string.Empty;
    private bool _tourSkipVisible = true;

    private List<NotificationDto> _notifications = [];

    private const string AchievementOverlayCssScope = "b-7dj9185c21";
    #endregion

    #region Event Handlers
    /// <summary>
    /// Handles the navigation request from the MessengerService.
    /// Navigates to the target URI or goes back in the browser history.
    /// </summary>
    private async void OnNavigationRequested(object r, NavigationMessage m)
    {
        // If the Registration form is open we need to go back via JS not NavigationManger (this will reset the form)
        if (m.GoBack && !_navigationManager.Uri.Contains("/pending")) await _jsRuntime.InvokeVoidAsync("history.back");
        else if (m.Target != null) _navigationManager.NavigateTo(m.Target, m.ForceLoad);
    }

    /// <summary>
    /// Handles the closing requested message from the MessengerService.
    /// Quits the application.
    /// </summary>
    private async void OnClosingRequested(object r, ClosingRequestedMessage m)
    {
        await QuitApplicationAsync();
    }
    #endregion

    #region Toasts
    /// <summary>
    /// When the Achievement overlay is open, this is the content div in the MudPopover.
    /// </summary>
    /// <param name="builder"></param>
    private void AchievementUnlockedOverlayBody(RenderTreeBuilder builder)
    {
        // First we want to only show the ones that haven't been notified yet
        var newlyUnlockedAchievements = (CytavanClientAuthenticationStateProvider.CurrentUser?.UnlockedAchievements ?? []).Where(ua => !ua.HasBeenNotified).OrderByDescending(a => a.AchievementLevel).ThenByDescending(a => a.UnlockedDate).ToList();
        var OneAchievementOnly = newlyUnlockedAchievements.Count == 1;
        var OneAchievementFrameOnly = OneAchievementOnly && !string.IsNullOrEmpty(newlyUnlockedAchievements.First().FrameUri);
        var selectedAchievement = newlyUnlockedAchievements.First();

        var normalachived = newlyUnlockedAchievements.Where(ua => string.IsNullOrEmpty(ua.FrameUri)).ToList();
        var AchievementFrameList = newlyUnlockedAchievements.Where(sua => !string.IsNullOrEmpty(sua.FrameUri)).ToList();

        bool isfreeuser = CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType == AccountTypes.Free;

        bool isfreeuserwillBecomePremium = false;
        if (isfreeuser && selectedAchievement.IsPremium)
        {
            isfreeuserwillBecomePremium = true;
        }

        void AddTitleText(int sequence, RenderFragment content)
        {
            builder.OpenComponent<CytavanPlainText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Typo", Typo.h3);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        RenderFragment BoldMarkup(string key) => content =>
        {
            content.OpenElement(0, "b");
            content.AddAttribute(1, AchievementOverlayCssScope);
            content.AddContent(2, new MarkupString(_localizer[key]));
            content.CloseElement();
        };

        void AddCountText(int sequence, string cssClass)
        {
            builder.OpenComponent<CytavanPlainText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Typo", Typo.body2);
            builder.AddComponentParameter(sequence + 2, "Class", cssClass);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content =>
            {
                if (newlyUnlockedAchievements.Count == 2)
                {
                    content.AddContent(0, $"+ {newlyUnlockedAchievements.Count - 1} {_localizer["unlocked_overlay_achievement"]}");
                }
                else
                {
                    content.AddContent(1, $"+ {newlyUnlockedAchievements.Count - 1} {_localizer["unlocked_overlay_achievements"]}");
                }
            }));
            builder.CloseComponent();
        }

        void AddAchievementTitle(int sequence, string title)
        {
            builder.OpenComponent<CytavanPlainText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Typo", Typo.body2);
            builder.AddComponentParameter(sequence + 2, "Class", "achievement-unlocked-overlay-title mt-5");
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "b");
                content.AddAttribute(1, AchievementOverlayCssScope);
                content.AddContent(2, title);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "unlock-achievements-overlay-title");
        builder.AddAttribute(2, AchievementOverlayCssScope);
        if (OneAchievementOnly)
        {
            if (isfreeuserwillBecomePremium)
            {
                if (OneAchievementFrameOnly)
                {
                    //just one premium, 1 frame
                    AddTitleText(10, RenderTextFreeuserframecase);
                }
                else
                {
                    //just one premium,no frame
                    AddTitleText(13, RenderTextFreeuserachivementcase);
                }
            }
            else
            {
                //just one notpremiumachievement
                AddTitleText(16, RenderTextachivementcase);
            }
        }
        else if (AchievementFrameList.Count > 0)
        {
            if (AchievementFrameList.Count == 1 && normalachived.Count == 1)
            {
                if (isfreeuser)
                {
                    AddTitleText(19, RenderTextFreeacchievementFramecase);
                }
                else
                {
                    //just one achievement frame
                    AddTitleText(22, RenderTextachievementFramecase);
                }
            }
            else if (AchievementFrameList.Count == 1 && normalachived.Count > 1)
            {
                //one premium frame+achievements mix
                if (isfreeuser)
                {
                    AddTitleText(25, RenderTextFreeFramesACase);
                }
                else
                {
                    //one achievement frame+ achievements mix
                    AddTitleText(28, RenderTextFramesACase);
                }
            }
            else if (isfreeuser)
            {
                //achievements frames +achievements mix
                AddTitleText(31, RenderTextFreeFramescase);
            }
            else
            {
                //achievements frames +achievements mix
                AddTitleText(34, BoldMarkup("unlocked_achievements_frames_popup"));
            }
        }
        else if (normalachived.Where(a => a.IsPremium).Any())
        {
            //premium achievements
            AddTitleText(37, BoldMarkup("unlocked_premium_achievements_popup"));
        }
        else
        {
            //demiachievements
            AddTitleText(40, BoldMarkup("unlocked_achievements_popup"));
        }
        builder.CloseElement();

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "d-flex justify-center achievement-unlocked-overlay");
        builder.AddAttribute(52, AchievementOverlayCssScope);
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "d-flex flex-column align-center pa-3");
        builder.AddAttribute(55, AchievementOverlayCssScope);
        if (AchievementFrameList.Count > 0)
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "d-flex align-center mt-5 " + (isfreeuser ? "freeuser" : ""));
            builder.AddAttribute(62, AchievementOverlayCssScope);
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "img-crown");
            builder.AddAttribute(65, AchievementOverlayCssScope);
            builder.OpenComponent<UserAvatar>(66);
            builder.AddComponentParameter(67, "AvatarUri", CytavanClientAuthenticationStateProvider.CurrentUser?.AvatarUri);
            builder.AddComponentParameter(68, "AvatarFrameUri", AchievementFrameList.First().FrameUri);
            builder.AddComponentParameter(69, "IsAvatarAnimated", true);
            builder.AddComponentParameter(70, "SizeInPixels", 56d);
            builder.CloseComponent();
            if (isfreeuser)
            {
                builder.OpenElement(71, "img");
                builder.AddAttribute(72, "class", "freeuser_img_frame");
                builder.AddAttribute(73, "src", "images/icons/multipurpose/hexagon-premium.svg?v=1");
                builder.AddAttribute(74, "height", "45");
                builder.AddAttribute(75, "width", "45");
                builder.AddAttribute(76, AchievementOverlayCssScope);
                builder.CloseElement();
            }
            builder.CloseElement();
            if (!OneAchievementOnly)
            {
                AddCountText(80, "ml-6");
            }
            builder.CloseElement();
            AddAchievementTitle(85, AchievementFrameList.First().Title);
        }
        else
        {
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "d-flex align-center mt-5 " + (isfreeuser ? "freeuser" : ""));
            builder.AddAttribute(92, AchievementOverlayCssScope);
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "img-crown");
            builder.AddAttribute(95, AchievementOverlayCssScope);
            builder.OpenElement(96, "img");
            builder.AddAttribute(97, "width", "150");
            builder.AddAttribute(98, "height", "150");
            builder.AddAttribute(99, "src", selectedAchievement.IconUri);
            builder.AddAttribute(100, AchievementOverlayCssScope);
            builder.CloseElement();
            if (isfreeuser)
            {
                builder.OpenElement(101, "img");
                builder.AddAttribute(102, "class", "freeuser_img");
                builder.AddAttribute(103, "src", "images/icons/multipurpose/hexagon-premium.svg?v=1");
                builder.AddAttribute(104, "height", "45");
                builder.AddAttribute(105, "width", "45");
                builder.AddAttribute(106, AchievementOverlayCssScope);
                builder.CloseElement();
            }
            builder.CloseElement();
            if (!OneAchievementOnly)
            {
                AddCountText(110, "ml-1");
            }
            builder.CloseElement();
            AddAchievementTitle(115, selectedAchievement.Title);
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "d-flex mt-6 gap-3 justify-center");
        builder.AddAttribute(122, AchievementOverlayCssScope);
        builder.OpenComponent<CytavanButton>(123);
        builder.AddComponentParameter(124, "Text", (string)_localizer["general_ok_button_text"]);
        builder.AddComponentParameter(125, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(126, "Variant", Variant.Outlined);
        builder.AddComponentParameter(127, "Color", Color.Surface);
        builder.AddComponentParameter(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CloseAchievementOverlay)));
        builder.CloseComponent();
        builder.OpenComponent<CytavanButton>(129);
        builder.AddComponentParameter(130, "Text", (string)_localizer["see_achivements_btn"]);
        builder.AddComponentParameter(131, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(132, "Variant", Variant.Filled);
        builder.AddComponentParameter(133, "Color", Color.Primary);
        builder.AddComponentParameter(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GoToAchievements)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    // Freeuser
    private void RenderTextFreeuserframecase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_premium_frame_popup"]));
        builder.CloseElement();
    }

    private void RenderTextFreeuserachivementcase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_premium_achievement_popup"]));
        builder.CloseElement();
    }

    // Achivementcase

    private void RenderTextachivementcase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, (string)_localizer["unlocked_achievement_popup"]);
        builder.CloseElement();
    }

    private void RenderTextFreeacchievementFramecase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_premium_achievement_frame_popup"]));
        builder.CloseElement();
    }

    private void RenderTextachievementFramecase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_achievement_frame_popup"]));
        builder.CloseElement();
    }

    private void RenderTextFreeFramesACase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_premium_achievements_frame_popup"]));
        builder.CloseElement();
    }

    private void RenderTextFramesACase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_achievements_frame_popup"]));
        builder.CloseElement();
    }

    private void RenderTextFreeFramescase(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, AchievementOverlayCssScope);
        builder.AddContent(2, new MarkupString(_localizer["unlocked_premium_achievements_frames_popup"]));
        builder.CloseElement();
    }

    #endregion
}
