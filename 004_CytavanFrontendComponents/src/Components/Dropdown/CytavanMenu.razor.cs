/*
 * A menu that appends its own class once and then forces left-click activation and right-edge
 * alignment on every parameter update.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Dropdown;

/// <include file='../../Documentation/CytavanMenu.xml' path='doc/members/member[@name="T:CytavanMenu"]/*' />
public partial class CytavanMenu : MudMenu
{
    private const string MenuClass
        = " cytavan-menu";

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Class = Class == null ? string.Empty : Class;
        // The Contains check keeps repeated parameter passes from appending " cytavan-menu" again.
        Class += Class.Contains(MenuClass) ? string.Empty : MenuClass;

        // These run after base.OnParametersSet, so they override any values passed for these
        // properties.
        ActivationEvent = MouseEvent.LeftClick;
        AnchorOrigin = Origin.BottomRight;
        TransformOrigin = Origin.TopRight;
    }
}
