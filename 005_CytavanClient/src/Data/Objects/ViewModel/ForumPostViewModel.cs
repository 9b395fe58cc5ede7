/*
 * Pairs a forum post with a number given at construction.
 */
using Cytavan.Models.Forum;

namespace Cytavan.Client.Data.Objects.ViewModel;

public class ForumPostViewModel(ForumPostDto forumPost, int number)
{
    public ForumPostDto ForumPost { get; } = forumPost;
    public int Number { get; } = number;
}
