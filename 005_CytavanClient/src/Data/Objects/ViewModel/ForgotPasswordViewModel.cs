/*
 * Holds the email and username entered to request a password reset.
 */
namespace Cytavan.Client.Data.Objects.ViewModel;

public class ForgotPasswordViewModel
{
    public string Email { get; set; }
    public string Username { get; set; }
}
