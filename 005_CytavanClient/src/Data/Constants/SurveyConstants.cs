/*
 * Holds a 14-day display delay and two fixed 64-bit survey ids, one named for new users and one
 * for existing users.
 */
namespace Cytavan.Client.Data.Constants;

public class SurveyConstants
{
    public static readonly int FirstDisplayAfterDays    = 14;

    public static readonly long NewUsersSurveyId              = 367206086316658688;

    public static readonly long ExistingUsersSurveyId              = 367202708941443072;
}
