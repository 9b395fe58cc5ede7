/*
 * Toggles a password field between hidden and shown, keeping the MudBlazor input type and the icon
 * class name in step with the _isPasswordShown flag.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.Helpers;

public class PasswordDisplayHelper
{
    public InputType PasswordInput { get; private set; } = InputType.Password;
    public string PasswordInputIcon { get; private set; } = "show-password-icon";
    public bool _isPasswordShown;

    /// <summary>
    /// Each call flips the flag and sets the input type (Password or Text) and the icon together,
    /// starting from the hidden state.
    /// </summary>
    public void ChangePasswordVisibility()
    {
        if (_isPasswordShown)
        {
            _isPasswordShown = false;
            PasswordInputIcon = "show-password-icon";
            PasswordInput = InputType.Password;
        }
        else
        {
            _isPasswordShown = true;
            PasswordInputIcon = "hide-password-icon";
            PasswordInput = InputType.Text;
        }
    }
}
