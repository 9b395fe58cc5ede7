/*
 * A select item that adds its styling classes to whatever Class it is given, without adding them
 * twice.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Dropdown;

/// <include file='../../Documentation/CytavanDropdownItem.xml' path='doc/members/member[@name="T:CytavanDropdownItem`1"]/*' />
public partial class CytavanDropdownItem<T> : MudSelectItem<T>
{
    /// <summary>
    /// The leading space keeps these classes apart from any existing class text.
    /// </summary>
    private const string DropdownItemClass
        = " cytavan-dropdown-item cytavan-dropdown-item-underline";

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Class = Class == null ? string.Empty : Class;
        // For example, "foo" becomes "foo cytavan-dropdown-item cytavan-dropdown-item-underline".
        // On a later pass Contains is true, so nothing more is appended.
        Class += Class.Contains(DropdownItemClass) ? string.Empty : DropdownItemClass;
    }
}
