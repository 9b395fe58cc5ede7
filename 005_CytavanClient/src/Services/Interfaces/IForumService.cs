using Cytavan.Client.Data.Objects.Abstractions;
using Cytavan.Models.Forum;

namespace Cytavan.Client.Services.Interfaces;

public interface IForumService
{
    Task<List<ForumCategoryDto>> GetForumOverviewAsync();
    Task<List<ForumThreadDto>> GetCategoryAsync(long categoryId);
    Task<ForumThreadPostListDto> GetThreadAsync(long threadId);
    /// <summary>
    /// The create and edit methods return IServiceResult, so check ErrorCode before using Value,
    /// which may be null.
    /// </summary>
    Task<IServiceResult<ForumThreadDto>> CreateThreadAsync(ForumThreadAddDto threadData);
    /// <summary>
    /// Passing false for isUpvote casts a downvote; the bool reports the outcome.
    /// </summary>
    Task<bool> VoteOnPostAsync(long postId, bool isUpvote);
    Task<IServiceResult<ForumPostDto>> CreatePostAsync(long threadId, ForumPostAddDto postData);

    /// <summary>Edit a specified post.</summary>
    /// <param name="forumPostId">The id of the post to edit.</param>
    /// <param name="postData">The edited post data.</param>
    /// <returns>Success state containing the dto with the title and content of the forum post or an error code.</returns>
    Task<IServiceResult<ForumPostDto>> EditPostAsync(long forumPostId, ForumPostEditDto postData);

    /// <summary>Searches the forum for the given search string under the given tab.</summary>
    /// <param name="searchString">The string to search for.</param>
    /// <param name="tab">The tab to search under.</param>
    Task<List<ForumSearchDto>> SearchForumAsync(string searchString, string tab);
}
