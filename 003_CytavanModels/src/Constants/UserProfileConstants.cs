/*
 * Holds the user profile file name, user.dat, as one shared static value.
 */
namespace Cytavan.Models.Constants;

public static class UserProfileConstants
{
    public static readonly string UserProfileFileName = "user.dat";
}
