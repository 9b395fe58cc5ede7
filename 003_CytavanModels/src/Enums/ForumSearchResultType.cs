/*
 * Implicit values: Category 0, Thread 1, Post 2, so Category is the default.
 */
namespace Cytavan.Models.Enums;

public enum ForumSearchResultType
{
    Category,
    Thread,
    Post
}
