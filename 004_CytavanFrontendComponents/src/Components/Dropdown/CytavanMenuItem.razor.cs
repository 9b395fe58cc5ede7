/*
 * A menu item that appends dark list and underline styling classes to its Class, once.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Dropdown;

/// <include file='../../Documentation/CytavanMenuItem.xml' path='doc/members/member[@name="T:CytavanMenuItem"]/*' />
public partial class CytavanMenuItem : MudMenuItem
{
    private const string MenuItemClass
        = " list-item-dark cytavan-dropdown-item cytavan-dropdown-item-underline";

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // A null Class becomes empty, so the Contains call below cannot throw.
        Class = Class == null ? string.Empty : Class;
        // For example, a null Class ends up as the constant itself, leading space included.
        Class += Class.Contains(MenuItemClass) ? string.Empty : MenuItemClass;
    }
}
