/*
 * Shows one platform's name as a collapsible group that asks the cascaded dropdown to coordinate
 * its expansion, so opening it closes another tracked group. It registers when it starts expanded,
 * unregisters on disposal, and passes Value to OnClick when its latest version is chosen.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Game;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.GameDetails;

public partial class CytavanVersionSelectionDropdownGroup<T> : ComponentBase, IDisposable
{
    /// <summary>
    /// A fresh id per instance lets the dropdown tell groups apart.
    /// </summary>
    private readonly Guid _groupId = Guid.NewGuid();
    [CascadingParameter] private CytavanVersionSelectionDropdown Dropdown { get; set; }
    [Inject] private IStringLocalizer _localizer { get; init; }

    [Parameter] public required GameDetailsModel Game { get; set; }
    [Parameter] public required GamePlatformDto Platform { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; } = null;
    [Parameter] public bool IsSelected { get; set; } = false;
    [Parameter] public bool IsExpanded { get; set; } = false;
    [Parameter] public T Value { get; set; }
    [Parameter] public EventCallback<T> OnClick { get; set; }

    private string _displayText = null;
    private bool _isExpandedList = false;

    protected override void OnInitialized()
    {
        // Name and initial expansion are read once here; later changes to Game, Platform or
        // IsExpanded don't update them.
        _displayText = GamePlatformDisplay.GetName(Game, Platform, _localizer);
        _isExpandedList = IsExpanded;

        if (_isExpandedList)
        {
            Dropdown?.RegisterExpandedGroup(_groupId, SetExpansion);
        }
    }

    void IDisposable.Dispose()
    {
        Dropdown?.UnregisterGroup(_groupId);
        GC.SuppressFinalize(this);
    }

    private async Task SelectLatestVersion()
    {
        await OnClick.InvokeAsync(Value);
    }

    private void ToggleExpansion()
    {
        if (Dropdown is null)
        {
            // Without a dropdown the group flips itself with no coordination.
            SetExpansion(!_isExpandedList);
            return;
        }

        Dropdown.ToggleGroup(_groupId, SetExpansion);
    }

    private void SetExpansion(bool isExpanded)
    {
        // Skipping unchanged state avoids a redundant render when the dropdown collapses an
        // already collapsed group.
        if (_isExpandedList == isExpanded)
        {
            return;
        }

        _isExpandedList = isExpanded;
        StateHasChanged();
    }
}
