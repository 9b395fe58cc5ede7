/*
 * Holds the lower and upper search input bounds for forums and games, both set to 3 and 100.
 */
namespace Cytavan.FrontendComponents.Constants;

public static class InputConstants
{
    public const int ForumSearchMinValue = 3;
    public const int ForumSearchMaxValue = 100;
    public const int GameSearchMinValue = 3;
    public const int GameSearchMaxValue = 100;
}
