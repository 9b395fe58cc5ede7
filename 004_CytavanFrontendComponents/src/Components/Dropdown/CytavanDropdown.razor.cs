/*
 * Customizes MudBlazor's select during initialization. It clears the adornment icon, picks the
 * variant from DisableVariant and opens the list below the field. The open and close icons are
 * either class names or inline SVG path markup, depending on IsClient.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Dropdown;

/// <include file='../../Documentation/CytavanDropdown.xml' path='doc/members/member[@name="T:CytavanDropdown`1"]/*' />
public partial class CytavanDropdown<T> : MudSelect<T>
{
    /// <include file='../../Documentation/CytavanDropdown.xml' path='doc/members/member[@name="P:CytavanDropdown`1.DisableVariant"]/*' />
    [Parameter]
    public bool DisableVariant { get; set; }

    /// <include file='../../Documentation/CytavanDropdown.xml' path='doc/members/member[@name="P:CytavanDropdown`1.IsClient"]/*' />
    [Parameter]
    public bool IsClient { get; set; }

    /// <include file='../../Documentation/CytavanDropdown.xml' path='doc/members/member[@name="M:CytavanDropdown`1.OnInitializedAsync"]/*' />
    protected override async Task OnInitializedAsync()
    {
        // The base runs first so that the values assigned below replace any it set.
        await base.OnInitializedAsync();

        AdornmentIcon = string.Empty;
        // DisableVariant true gives Variant.Text; false, including the default, gives
        // Variant.Outlined.
        Variant = DisableVariant ? Variant.Text : Variant.Outlined;
        AnchorOrigin = Origin.BottomLeft;
        TransformOrigin = Origin.TopCenter;
        // These are set only during initialization, so a later change to IsClient is not applied
        // by this method.
        OpenIcon = IsClient
            ? "cytavan-dropdown-expand-icon" 
            : "<path d=\"M24 24H0V0h24v24z\" fill=\"none\" opacity=\".87\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6-1.41-1.41z\"/>";
        CloseIcon = IsClient
            ? "cytavan-dropdown-collapse-icon"
            : "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 8l-6 6 1.41 1.41L12 10.83l4.59 4.58L18 14l-6-6z\"/>";
    }
}
