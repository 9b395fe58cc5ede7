/*
 * Holds forum limits: search bounds of 3 and 100, a 24-hour edit window, the markup of an empty
 * editor, a category ID and a title cap.
 */
namespace Cytavan.Client.Data.Constants;

public static class ForumConstants
{
    public static readonly int ForumSearchMinValue = 3;
    public static readonly int ForumSearchMaxValue = 100;
    public static readonly int TimeToEditPostInHours = 24;
    public static readonly string EmptyText = "<p><br></p>";
    public static readonly long GameRequestCategoryId = 2409;
    public static readonly int GameDetailsThreadTitleMaxLength = 121;
}
