/*
 * Shows a row of achievement slots for the current user: one tile per selected achievement with a
 * remove button, then empty slots. For other accounts every empty slot opens the selection
 * overlay; for free accounts only one slot opens it, and only when nothing is selected, while the
 * rest show a crown with a tooltip. The local selection list is rebuilt from CurrentUser when
 * parameters are set and when the auth provider raises its user-updated event. Toggles in the
 * overlay change only the local list; closing the overlay or removing a tile copies it onto
 * CurrentUser and passes the user to the auth provider. The event subscription made on first
 * render is removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Achievements;

public class CytavanSelectedAchievements : ComponentBase, IDisposable
{
    #region Parameters

    [Parameter]
    public List<AchievementDto> Achievements { get; set; }
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; }
    [Parameter]
    public EventCallback<bool> OpenAchievementOverlay { get; set; }

    #endregion

    #region Injects

    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private IAchievementService _achievementService { get; init; }
    [Inject]
    private CytavanClientAuthenticationStateProvider _authProvider { get; init; }

    #endregion

    #region Private Members

    /// <summary>
    /// Added as a valueless attribute to each built element, and the same name is written into
    /// every markup string below, so changing it means changing those strings too.
    /// </summary>
    private const string CssScope = "b-f1olr345oy";

    /// <summary>
    /// Replaced wholesale by FillLocalList, and handed to CurrentUser by reference in
    /// UpdateUserWithSelectedAchievements.
    /// </summary>
    private List<SelectedAchievementDto> _selectedAchievements = new();
    private SelectAchievementsOverlay _selectAchievementsOverlay;
    /// <summary>
    /// Reads CurrentUser directly, so CurrentUser must be set before rendering or filling the list.
    /// </summary>
    private bool _userIsFree => CurrentUser.AccountType == Cytavan.Models.Enums.AccountTypes.Free;

    #endregion

    #region Lifecycle

    public void Dispose()
    {
        // Removing a handler that was never added leaves the event unchanged, so disposing before
        // the first render is harmless.
        _authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
        GC. SuppressFinalize(obj: this);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs on every parameter update, so overlay toggles that were not yet written back to
        // CurrentUser are replaced by the user's stored selection.
        FillLocalList();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Subscribed once, after the first render, so the handler is attached only after the
            // component has rendered.
            _authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;
        }
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the diff can match elements between
        // renders; the loops reuse the same numbers for each iteration.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-6");
        builder.AddAttribute(2, CssScope);

        foreach (var achievement in _selectedAchievements)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "achievement");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, "<div class=\"hexagon-container\" b-f1olr345oy><div class=\"hexagon-body\" b-f1olr345oy></div></div>\r\n            ");
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "src", achievement.IconUri);
            builder.AddAttribute(9, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n            ");
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "class", "toggle-btn close");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveAchivement(achievement.Id)));
            builder.AddAttribute(14, "aria-label", _localizer["general_btn_redeem_remove"].Value);
            builder.AddAttribute(15, CssScope);
            builder.AddMarkupContent(16, "<div class=\"round-x-container\" b-f1olr345oy><div class=\"round-x-icon\" b-f1olr345oy></div></div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        if (_userIsFree)
        {
            // Unused slots. For example, with an all count of 3 and nothing selected this starts
            // at 3; the open slot below takes one, leaving 2 crowned slots. With one selection,
            // all 2 remaining slots are crowned.
            var lockedCount = AchievementConstants.UserAchievementShownAllCount - _selectedAchievements.Count;

            if (_selectedAchievements.Count == 0)
            {
                lockedCount--;
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "achievement selectable");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSelectionOverlay));
                builder.AddAttribute(20, CssScope);
                builder.AddMarkupContent(21, "<div class=\"hexagon-container\" b-f1olr345oy><div class=\"hexagon-border\" b-f1olr345oy><div class=\"hexagon-body\" b-f1olr345oy></div></div></div>\r\n                ");
                builder.AddMarkupContent(22, "<div class=\"plus-icon\" b-f1olr345oy><b b-f1olr345oy>+</b></div>");
                builder.CloseElement();
            }

            // Locked slots have no click handler; each is wrapped in a tooltip showing the
            // free-user text at the end side.
            foreach (var _ in Enumerable.Range(0, lockedCount))
            {
                builder.OpenComponent<MudTooltip>(23);
                builder.AddComponentParameter(24, "Text", _localizer["free_user_achievement_hover_txt"].Value);
                builder.AddComponentParameter(25, "Class", "select-achievement-tooltip");
                builder.AddComponentParameter(26, "Placement", Placement.End);
                builder.AddAttribute(27, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(28, "<div class=\"achievement\" b-f1olr345oy><div class=\"hexagon-container\" b-f1olr345oy><div class=\"hexagon-border\" b-f1olr345oy><div class=\"hexagon-body\" b-f1olr345oy></div></div></div>\r\n                    <div class=\"premium-crown-container\" b-f1olr345oy><div class=\"premium-crown-icon\" b-f1olr345oy></div></div></div>");
                }));
                builder.CloseComponent();
            }
        }
        else
        {
            // Every slot not taken by a selection opens the overlay.
            foreach (var _ in Enumerable.Range(0, AchievementConstants.UserAchievementShownAllCount - _selectedAchievements.Count))
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "achievement selectable");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSelectionOverlay));
                builder.AddAttribute(32, CssScope);
                builder.AddMarkupContent(33, "<div class=\"hexagon-container\" b-f1olr345oy><div class=\"hexagon-border\" b-f1olr345oy><div class=\"hexagon-body\" b-f1olr345oy></div></div></div>\r\n                ");
                builder.AddMarkupContent(34, "<div class=\"plus-icon\" b-f1olr345oy><b b-f1olr345oy>+</b></div>");
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n\r\n");

        // Rendered after the row on every render. The captured reference is what
        // OpenSelectionOverlay uses, so it exists only after the first render.
        builder.OpenComponent<SelectAchievementsOverlay>(36);
        builder.AddComponentParameter(37, "AchievementList", Achievements);
        builder.AddComponentParameter(38, "AchievementToggled", EventCallback.Factory.Create<AchievementDto>(this, OnAchievementToggled));
        builder.AddComponentParameter(39, "OnOverlayClose", EventCallback.Factory.Create(this, UpdateUserWithSelectedAchievements));
        builder.AddComponentReferenceCapture(40, value => _selectAchievementsOverlay = (SelectAchievementsOverlay)value);
        builder.CloseComponent();
    }

    #endregion

    #region Events

    /// <summary>
    /// Must return void to match the event's signature. InvokeAsync runs StateHasChanged on the
    /// renderer's context, since the event may be raised from another context.
    /// </summary>
    private async void AuthProvider_OnUserUpdated(object? source, UserDto? user)
    {
        CurrentUser = user;
        FillLocalList();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Ids not in the local list are ignored. Otherwise it calls the service, clears IsSelected on
    /// the matching entry in Achievements so the overlay list agrees, drops the tile and writes the
    /// list back to the user.
    /// </summary>
    private async Task RemoveAchivement(long achievementId)
    {
        var selAchievement = _selectedAchievements.FirstOrDefault(ua => ua.Id == achievementId);

        if (selAchievement == null)
        {
            return;
        }

        await _achievementService.ToggleAchievementSelected(achievementId);

        var achievement = Achievements.FirstOrDefault(a => a.Id == achievementId);

        if (achievement is not null)
            achievement.IsSelected = false;

        _selectedAchievements.Remove(selAchievement);
        await UpdateUserWithSelectedAchievements();
    }

    private async Task OpenSelectionOverlay()
    {
        await _selectAchievementsOverlay.OpenAsync();
    }

    /// <summary>
    /// Receives the overlay's toggle. The Id check keeps a repeated select from adding a duplicate
    /// tile, and RemoveAll clears every match on deselect. Nothing is saved here; saving waits
    /// until the overlay closes.
    /// </summary>
    private async Task OnAchievementToggled(AchievementDto achievement)
    {
        if (achievement.IsSelected)
        {
            if (!_selectedAchievements.Any(a => a.Id == achievement.Id))
                _selectedAchievements.Add(new SelectedAchievementDto()
                {
                    Id = achievement.Id,
                    Title = achievement.Title,
                    IconUri = achievement.IconUri
                });
        }
        else
        {
            _selectedAchievements.RemoveAll(a => a.Id == achievement.Id);
        }

        await InvokeAsync(StateHasChanged);
    }

    #endregion

    #region Private

    /// <summary>
    /// Assigns the same list instance, so later local edits also change the user's list until
    /// FillLocalList replaces the local list.
    /// </summary>
    private async Task UpdateUserWithSelectedAchievements()
    {
        CurrentUser.SelectedAchievements = _selectedAchievements;
        await _authProvider.UpdateCurrentUser(CurrentUser);
    }

    private void FillLocalList()
    {
        // A null stored list gives an empty local list. Take caps the count by account type: if
        // the min count were 1, a free user with 4 stored entries would see only the first.
        _selectedAchievements = CurrentUser.SelectedAchievements?
            .Take(_userIsFree ? AchievementConstants.UserAchievementShownMinCount : AchievementConstants.UserAchievementShownAllCount)
            .ToList() ?? new List<SelectedAchievementDto>();
    }

    #endregion
}
