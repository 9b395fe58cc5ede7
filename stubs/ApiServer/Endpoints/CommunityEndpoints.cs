using Cytavan.Client.Data;
using Cytavan.Models.Forum;
using Cytavan.Models.Game;
using static Cytavan.ApiServer.ApiEndpoints;

namespace Cytavan.ApiServer;

/// <summary>Forum, game requests and platform requests.</summary>
public static class CommunityEndpoints
{
    public static void MapCommunity(this WebApplication app)
    {
        app.MapGet(ApiRoutes.Forum, (HttpContext ctx, ApiStore s) => Auth(ctx, s, _ => s.ForumOverview()));
        app.MapGet(ApiRoutes.ForumCategory, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, _ => s.ForumCategory(id)));
        app.MapGet(ApiRoutes.ForumThread, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.ForumThread(id, a)));
        app.MapPost(ApiRoutes.ForumThreads, (HttpContext ctx, ApiStore s, ForumThreadAddDto body) => Auth(ctx, s, a => s.CreateThread(a, body)));
        app.MapPost(ApiRoutes.ForumThreadPosts, (HttpContext ctx, ApiStore s, long id, ForumPostAddDto body) => Auth(ctx, s, a => s.CreatePost(a, id, body)));
        app.MapPut(ApiRoutes.ForumPost, (HttpContext ctx, ApiStore s, long id, ForumPostEditDto body) => Auth(ctx, s, a => s.EditPost(a, id, body)));
        app.MapPost(ApiRoutes.ForumPostVote, (HttpContext ctx, ApiStore s, long id, bool isUpvote) => Auth(ctx, s, a => s.VoteOnPost(a, id, isUpvote)));
        app.MapGet(ApiRoutes.ForumSearch, (HttpContext ctx, ApiStore s, string? searchString, string? tab) => Auth(ctx, s, a => s.SearchForum(a, searchString, tab)));

        app.MapGet(ApiRoutes.GameRequests, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => s.GameRequests(a)));
        app.MapGet(ApiRoutes.GameRequest, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.GameRequest(a, id)));
        app.MapPost(ApiRoutes.GameRequestVote, (HttpContext ctx, ApiStore s, GameRequestVoteDto body) => Auth(ctx, s, a => s.VoteOnGameRequest(a, body)));
        app.MapDelete(ApiRoutes.GameRequestVoteRemove, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.RemoveGameRequestVote(a, id)));

        app.MapGet(ApiRoutes.GamePlatformRequests, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.PlatformRequests(a, id)));
        app.MapPost(ApiRoutes.GamePlatformRequestVote, (HttpContext ctx, ApiStore s, GamePlatformRequestVoteDto body) => Auth(ctx, s, a => s.VoteOnPlatformRequest(a, body)));
        app.MapDelete(ApiRoutes.GamePlatformRequestVoteRemove, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.RemovePlatformRequestVote(a, id)));
    }
}
