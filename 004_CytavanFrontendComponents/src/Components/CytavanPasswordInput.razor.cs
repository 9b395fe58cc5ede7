using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using LocalizationDisplayHelper = Cytavan.FrontendComponents.Helpers.PasswordDisplayHelper;

namespace Cytavan.FrontendComponents.Components;

/// <summary>
/// A password input component that supports toggling the visibility of the password text.
/// </summary>
public partial class CytavanPasswordInput : CytavanInput<string>
{
    /// <summary>
    /// Indicates whether the password input should be displayed without an adornment.
    /// </summary>
    [Parameter] 
    public bool WithoutAdornment { get; init; }
    
    /// <summary>
    /// Sets up the component when its parameters change, configuring the input for password handling.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        // Re-applied on every parameter set, overriding whatever the parent passes. The type comes
        // from the helper, so visibility survives re-renders.
        Immediate = true;
        InputType = _displayHelper.PasswordInput;

        // Without the adornment there is no toggle, so the field keeps the helper's initial type.
        if (!WithoutAdornment)
        {
            Adornment = Adornment.End;
            OnAdornmentClick = EventCallback.Factory.Create<MouseEventArgs>(this, ChangePasswordVisibility);
            AdornmentIcon = _displayHelper.PasswordInputIcon;
        }
    }
    
    /// <summary>
    /// Toggles the visibility of the password text between visible and hidden.
    /// </summary>
    private void ChangePasswordVisibility(MouseEventArgs e)
    {
        // Toggle first, then read the icon and type so both reflect the new state.
        _displayHelper.ChangePasswordVisibility();

        AdornmentIcon = _displayHelper.PasswordInputIcon;
        InputType = _displayHelper.PasswordInput;

        StateHasChanged();
    }
    
    /// <summary>
    /// This field encapsulates the logic for toggling the visibility of the password text.
    /// </summary>
    private readonly LocalizationDisplayHelper _displayHelper = new();
}
