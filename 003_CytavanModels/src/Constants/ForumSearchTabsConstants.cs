/*
 * Lowercase string ids for the four forum search tabs: all, categories, threads and posts.
 */
namespace Cytavan.Models.Constants;

public class ForumSearchTabsConstants
{
    public const string All = "all";
    public const string Categories = "categories";
    public const string Threads = "threads";
    public const string Posts = "posts";
}
