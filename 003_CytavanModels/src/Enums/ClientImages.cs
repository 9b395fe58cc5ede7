namespace Cytavan.Models.Enums;

/// <summary>
/// Backed by long, so casts to and from long ids need no conversion.
/// </summary>
public enum ClientImages : long
{
    LoginPageImage = 1,
    ForgotPasswordPageImage = 2,
    RegisterPageStepOneImage = 3,
    RegisterPageStepTwoImage = 4,
    RegisterPageStepThreeImage = 5,
    RegisterPageStepFourImage = 6,
    ForgotPasswordSuccessPageImage = 7
}
