/*
 * A generic filter section in an expansion panel. MudBlazor reports selections as objects; this
 * component turns them into a List of T, stores it in SelectedValues and raises
 * SelectedValuesChanged. The badge is hidden while nothing is selected. The panel can take focus
 * only while the cascaded parent's drawer is open, and its items only when the panel is also
 * expanded. Enter toggles the panel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Filter;

/// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="T:CytavanFilterTab`1"]/*' />
public partial class CytavanFilterTab<T> : ComponentBase
{
    /// <summary>
    /// PanelKeyPressed toggles this panel; it is declared non-null but holds no value until
    /// assigned.
    /// </summary>
    private MudExpansionPanel _panelRef = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.Title"]/*' />
    [Parameter]
    public string Title { get; set; } = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.ChildContent"]/*' />
    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.MultiSelection"]/*' />
    [Parameter]
    public bool MultiSelection { get; set; }

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.Mandatory"]/*' />
    [Parameter]
    public bool Mandatory { get; set; } = false;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.SelectedValues"]/*' />
    [Parameter]
    public ICollection<T> SelectedValues { get; set; } = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1.SelectedValuesChanged"]/*' />
    [Parameter]
    public EventCallback<ICollection<T>> SelectedValuesChanged { get; set; } = default!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="F:CytavanFilterTab`1.ToStringFunc"]/*' />
    [Parameter]
    public Func<T, string> ToStringFunc { get; set; } = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="F:CytavanFilterTab`1._filterParent"]/*' />
    [CascadingParameter]
    private CytavanFilter _filterParent { get; set; } = null!;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="F:CytavanFilterTab`1._isExpanded"]/*' />
    private bool _isExpanded { get; set; } = false;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1._displayBadge"]/*' />
    private string? _displayBadge
        => SelectedValues?.Count == 0
        || SelectedValues == null
        ? "badge-hidden"
        : default;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1._panelTabIndex"]/*' />
    private int _panelTabIndex
        => _filterParent?.DrawerIsOpen ?? false
        ? 0
        : -1;

    /// <include file='../../Documentation/CytavanFilterTab.xml' path='doc/members/member[@name="P:CytavanFilterTab`1._expandedItemsTabable"]/*' />
    private bool _expandedItemsTabable
        => (_filterParent?.DrawerIsOpen ?? false) && _isExpanded;

    /// <summary>
    /// Both the multi-selection and the single-selection callbacks pass through here.
    /// </summary>
    private async Task SelectedValuesChangedAsync(IReadOnlyCollection<object> values)
    {
        // Every element is cast to T, so a value of another type throws InvalidCastException. For
        // example, objects 3 and 7 become a List of T holding 3 and 7.
        SelectedValues = values
            .Select(x => (T)x)
            .ToList();

        // The new list is stored before the callback runs, so the badge and the parent see the
        // same selection.
        await SelectedValuesChanged.InvokeAsync(SelectedValues);
    }

    /// <summary>
    /// MudBlazor 7 reports a single or toggled selection through SelectedValueChanged only.
    /// </summary>
    private Task SelectedValueChangedAsync(object? value)
        => SelectedValuesChangedAsync(value is null ? [] : [value]);

    /// <summary>
    /// Keys other than Enter and NumpadEnter are ignored.
    /// </summary>
    private void PanelKeyPressed(KeyboardEventArgs args)
    {
        if (args.Code == "Enter" || args.Code == "NumpadEnter")
        {
            // A key press while _panelRef is still null throws here.
            _panelRef!.ToggleExpansionAsync();
        }
    }
}
