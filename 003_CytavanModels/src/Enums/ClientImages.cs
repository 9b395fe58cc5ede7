/*
 * This long-backed enum numbers seven client images from 1 to 7, leaving 0 unnamed.
 */
namespace Cytavan.Models.Enums;

public enum ClientImages : long
{
    LoginPageImage = 1,
    ForgotPasswordPageImage = 2,
    RegisterEmail = 3,
    RegisterPassword = 4,
    RegisterUsername = 5,
    RegisterCaptcha = 6,
    ForgotPasswordSuccessPageImage = 7
}
