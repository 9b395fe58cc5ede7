/*
 * Shows an overlay in which the user picks which unlocked achievements are displayed, grouped by
 * achievement group. Each time parameters are set, AchievementList is regrouped, and the render
 * methods walk those groups to build one tooltip-wrapped tile per achievement. Clicking a tile
 * calls ToggleAchievement. It asks the achievement service to flip the selection, then mirrors the
 * change on the achievement and the cascaded user's SelectedAchievements list before raising
 * AchievementToggled. A busy flag lets only one toggle run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Objects.Comparers;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Overlays;

public class SelectAchievementsOverlay : OverlayComponent
{
    private const string CssScope = "b-wjbbk9yqi0";

    [Inject] private IStringLocalizer<SelectAchievementsOverlay> _localizer { get; init; }
    [Inject] private IAchievementService _achievementService { get; init; }
    [Inject] private ILogger<SelectAchievementsOverlay> _logger { get; init; }
    
    [Parameter][EditorRequired] public List<AchievementDto> AchievementList { get; set; }
    [Parameter] public EventCallback<AchievementDto> AchievementToggled { get; set; }
    
    [CascadingParameter(Name = "CurrentUser")] public UserDto CurrentUser { get; set; }
    /// <summary>
    /// Reads the cascaded user on every render, so CurrentUser must be set before the body is
    /// built.
    /// </summary>
    private bool _userIsFree => CurrentUser.AccountType == AccountTypes.Free;
    
    private List<IGrouping<int?, AchievementDto>> _achievementGroups { get; set; } = new();
    
    /// <summary>
    /// Set while a toggle's remote call is pending, so clicks arriving during the await are ignored
    /// instead of sending a second toggle.
    /// </summary>
    private bool _selectionInProgress = false;
    
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        // Rebuilt on every parameter set, so a new AchievementList is reflected on the next
        // render. Achievements without a group share the null key and form their own group.
        _achievementGroups = AchievementList
            .GroupBy(a => a.AchievementGroup)
            .OrderBy(a => a, new AchievementGroupComparer())
            .ToList();
    }
    
    private async Task ToggleAchievement(AchievementDto achievement)
    {
        // Drops the click while another toggle is still running.
        if (_selectionInProgress)
            return;

        try
        {
            _selectionInProgress = true;

            if (achievement.IsSelected)
            {
                // With a null SelectedAchievements this yields null and the method returns without
                // calling the service. The finally block still clears the flag, and
                // AchievementToggled is not raised.
                var selAchievement
                    = CurrentUser.SelectedAchievements?.FirstOrDefault(ua => ua.Id == achievement.Id);

                if (selAchievement is null)
                    return;
            
                // The remote call comes before any local change. If it throws, IsSelected and the
                // user's list stay as they were and the catch only logs.
                await _achievementService.ToggleAchievementSelected(achievement.Id);
            
                // Keeps the cascaded user's list in step with the flag, so a later deselect can
                // find the entry at the lookup above.
                achievement.IsSelected = false;
                CurrentUser.SelectedAchievements?.Remove(selAchievement);
            }
            else if (achievement.IsUnlocked)
            {
                await _achievementService.ToggleAchievementSelected(achievement.Id);
            
                achievement.IsSelected = true;
                CurrentUser.SelectedAchievements?.Add(new SelectedAchievementDto()
                {
                    Id = achievement.Id,
                    Title = achievement.Title,
                    IconUri = achievement.IconUri
                });
            }

            // Also reached for an achievement that is neither selected nor unlocked. In that case
            // nothing is toggled, but the callback still fires with the unchanged achievement.
            await AchievementToggled.InvokeAsync(achievement);
        }
        catch (Exception e)
        {
            _logger.LogWarning("Toggling achievement failed with remote exception.");
        }
        finally
        {
            // Runs on early return, success and failure alike, so the overlay never stays locked.
            _selectionInProgress = false;
        }
    }

    /// <summary>
    /// Wraps a CytavanOverlay in a scoped div, passes BuildBody as its Body fragment, and stores
    /// the rendered instance in _overlay. Each sequence number is distinct across the whole render
    /// tree, which Blazor's diffing relies on.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, CssScope);
        builder.OpenComponent<CytavanOverlay>(2);
        builder.AddComponentParameter(3, "EnableCloseButton", true);
        builder.AddComponentParameter(4, "Class", "default-overlay z-100");
        builder.AddComponentParameter(5, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(6, "Body", (RenderFragment)BuildBody);
        builder.AddComponentReferenceCapture(53, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "select-achievemnet-overlay__content");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "select-achievemnet-overlay__text-content");
        builder.AddAttribute(12, CssScope);
        builder.OpenComponent<CytavanPlainText>(13);
        builder.AddComponentParameter(14, "Typo", Typo.h3);
        builder.AddComponentParameter(15, "Class", "mb-5");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(17, "b");
            content.AddAttribute(18, CssScope);
            content.AddContent(19, _localizer["select_your_shown_achievements"].Value);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        foreach (var achievementGroup in _achievementGroups)
        {
            // Orders tiles inside a group: unlocked first (true sorts before false when
            // descending), then visible before hidden, then non-premium before premium. For
            // example, a locked visible non-premium tile comes after an unlocked hidden premium
            // one.
            var achievements = achievementGroup
                .OrderByDescending(a => a.IsUnlocked)
                .ThenBy(a => a.IsHidden)
                .ThenBy(a => a.IsPremium)
                .ToList();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "select-achievemnet-overlay__text-content");
            builder.AddAttribute(22, CssScope);
            builder.OpenComponent<CytavanPlainText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.inherit);
            builder.AddComponentParameter(25, "Class", "mb-1 mt-6 text-gray");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(content =>
                content.AddContent(27, achievementGroup.Key is int key ? _localizer[((AchievementGroups)key).GetFullName()].Value : null)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n                    ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "achievements-container");
            builder.AddAttribute(31, CssScope);

            foreach (var achievement in achievements)
            {
                // Greying applies only to premium achievements for free accounts and affects
                // styling and tooltip text.
                var greyedOut = _userIsFree && achievement.IsPremium;
                // Tooltip precedence: the free-user notice wins. Next, a hidden achievement that
                // is still locked gets the generic hidden text instead of its description. Every
                // other case shows achievement.Description.
                string tooltipText = greyedOut
                    ? _localizer["free_user_achievement_select_txt"].Value
                    : achievement.IsHidden && !achievement.IsUnlocked
                        ? _localizer["hidden_achievement_txt2"].Value
                        : achievement.Description;

                builder.OpenComponent<MudTooltip>(32);
                builder.AddComponentParameter(33, "Text", tooltipText);
                builder.AddComponentParameter(34, "Class", "select-achievement-tooltip");
                builder.AddComponentParameter(35, "Placement", Placement.End);
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(content => BuildAchievementTile(content, achievement, greyedOut)));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildAchievementTile(RenderTreeBuilder builder, AchievementDto achievement, bool greyedOut)
    {
        builder.OpenElement(37, "div");
        // Produces "achievement greyed-out", "achievement unlocked", or "achievement " with a
        // trailing space for locked, non-greyed tiles. Greyed-out takes priority even when the
        // achievement is unlocked.
        builder.AddAttribute(38, "class", "achievement " + (greyedOut ? "greyed-out" : achievement.IsUnlocked ? "unlocked" : ""));
        // The whole tile is the click target and is wired whether or not it is greyed out. The
        // inner buttons have no handlers of their own, so their clicks reach this one through DOM
        // bubbling.
        builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleAchievement(achievement)));
        builder.AddAttribute(40, CssScope);
        builder.AddMarkupContent(41, "<div class=\"hexagon-container\" b-wjbbk9yqi0><div class=\"hexagon-body\" b-wjbbk9yqi0></div></div>\r\n                                    ");

        builder.OpenElement(42, "img");
        builder.AddAttribute(43, "class", !achievement.IsUnlocked ? "locked" : "");
        builder.AddAttribute(44, "src", achievement.IconUri);
        builder.AddAttribute(45, CssScope);
        builder.CloseElement();

        // A selected tile shows both a checkmark button and a remove button labelled for
        // accessibility. An unlocked, unselected tile shows only the select button, and a locked
        // tile shows neither.
        if (achievement.IsSelected)
        {
            builder.AddMarkupContent(46, "<button class=\"toggle-btn is-selected\" b-wjbbk9yqi0><div class=\"checkmark-container\" b-wjbbk9yqi0><div class=\"round-checkmark\" b-wjbbk9yqi0></div></div></button>\r\n                                        ");
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", "toggle-btn close");
            builder.AddAttribute(49, "aria-label", _localizer["general_btn_redeem_remove"].Value);
            builder.AddAttribute(50, CssScope);
            builder.AddMarkupContent(51, "<div class=\"round-x-container\" b-wjbbk9yqi0><div class=\"round-x-icon\" b-wjbbk9yqi0></div></div>");
            builder.CloseElement();
        }
        else if (achievement.IsUnlocked)
        {
            builder.AddMarkupContent(52, "<button class=\"toggle-btn select\" b-wjbbk9yqi0><div class=\"checkmark-container\" b-wjbbk9yqi0><div class=\"round-checkmark\" b-wjbbk9yqi0></div></div></button>");
        }

        builder.CloseElement();
    }
}
