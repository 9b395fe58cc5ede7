/*
 * Renders a version picker whose visibility is toggled by a click or an Enter key, and coordinates
 * the groups inside it so it tracks a single expanded group. Groups report through
 * RegisterExpandedGroup, ToggleGroup and UnregisterGroup, handing over a callback the dropdown
 * later calls to collapse them.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Objects;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Components.GameDetails;

public partial class CytavanVersionSelectionDropdown : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; }

    [Parameter] public string SelectedVersionText { get; set; } = null;
    [Parameter] public required GameDetailsModel Game { get; set; }
    [Parameter] public required GamePlatformDto CurrentPlatform { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; } = null;
    [Parameter] public bool IsExpanded { get; set; } = false;

    private string _displayText = null;
    private bool _showDropdown = false;
    /// <summary>
    /// The group treated as expanded, with its collapse callback; null when none is.
    /// </summary>
    private (Guid GroupId, Action<bool> SetExpanded)? _expandedGroup;

    protected override void OnParametersSet()
    {
        // A non-null SelectedVersionText wins; otherwise the platform name is recomputed on each
        // parameter update.
        _displayText = SelectedVersionText ?? GamePlatformDisplay.GetName(Game, CurrentPlatform, _localizer);
    }

    internal void RegisterExpandedGroup(Guid groupId, Action<bool> setExpanded)
    {
        // Registering a different id collapses the previous group first; re-registering the same
        // id only replaces its callback.
        if (_expandedGroup is { } currentGroup && currentGroup.GroupId != groupId)
        {
            currentGroup.SetExpanded(false);
        }

        _expandedGroup = (groupId, setExpanded);
    }

    /// <summary>
    /// Example: with A open, toggling B collapses A, expands B and records B; toggling B again
    /// collapses it and records nothing.
    /// </summary>
    internal void ToggleGroup(Guid groupId, Action<bool> setExpanded)
    {
        if (_expandedGroup is { } currentGroup)
        {
            currentGroup.SetExpanded(false);

            if (currentGroup.GroupId == groupId)
            {
                _expandedGroup = null;
                return;
            }
        }

        setExpanded(true);
        _expandedGroup = (groupId, setExpanded);
    }

    internal void UnregisterGroup(Guid groupId)
    {
        // Clears the record only on a matching id, so disposing a collapsed group leaves the open
        // one tracked.
        if (_expandedGroup?.GroupId == groupId)
        {
            _expandedGroup = null;
        }
    }

    private void ToggleVisibility()
    {
        _showDropdown = !_showDropdown;
    }

    private void ToggleVisibilityPressed(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            _showDropdown = !_showDropdown;
        }
    }
}
