/*
 * Drives the client's forum, game-request and platform-request services against the API server
 * fixture, signing in with a hardware profile id before each call sequence. Every test shares one
 * static authentication provider and the services built on it, so each test signs in first and
 * acts as whoever that sign-in made current. Premium-only paths first upgrade the demo account
 * once, directly in the fixture's store, through a lazy flag, then sign in as it. Tests change
 * shared data such as posts, votes and threads, so counts are compared with values read earlier in
 * the same test rather than with fixed numbers.
 */
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Forum;
using Cytavan.Models.Game;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using Cytavan.ApiServer;
using Cytavan.Tests.Client;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cytavan.Tests.Community;

/// <summary>Forum, game requests and platform requests through the client's services against the API stand-in.
/// One class: the client's sign-in is static.</summary>
public class CommunityTests
{
    /// <summary>
    /// A single provider is shared by every test and service, since the signed-in user is read back
    /// through the static CurrentUser, so separate instances would not keep tests apart.
    /// </summary>
    private static readonly CytavanClientAuthenticationStateProvider Auth = new();
    /// <summary>
    /// Built on Auth, so each forum call runs as the user from the latest SignIn.
    /// </summary>
    private static readonly ForumService Forum = new(Auth);

    /// <summary>
    /// Asserting Success here makes a test fail at sign-in rather than at a later call with a less
    /// clear error.
    /// </summary>
    private static async Task SignIn(string user, string password) =>
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync("hw-community", user, password));

    [Fact]
    public async Task Forum_BrowsePostQuoteEditThreadSearch()
    {
        await SignIn("kai", "Cytavan#Kai3");
        // The overview must list category 101, and category 1 must hold thread 2, which the rest
        // of the test posts into.
        Assert.Contains(await Forum.GetForumOverviewAsync(), c => c.Id == 101);
        Assert.Contains(await Forum.GetCategoryAsync(1), t => t.Id == 2);
        // Snapshot of thread 2 taken before posting, so the post count can be compared afterwards.
        var thread = await Forum.GetThreadAsync(2);
        // QuoteId 4 makes the new post quote post 4, whose text the next line expects to come back
        // inside the created post.
        var post = await Forum.CreatePostAsync(2, new ForumPostAddDto { UserId = 3, ThreadId = 2, QuoteId = 4, Content = "Numpad here too." });
        Assert.Equal("F-keys for toggles, numpad for values.", post.Value!.Quote.Content);
        // Re-reading the thread must show exactly one more post; tests in one xUnit class run one
        // after another, so nothing else posts in between.
        Assert.Equal(thread.Posts.Count + 1, (await Forum.GetThreadAsync(2)).Posts.Count);
        var edited = await Forum.EditPostAsync(post.Value.Id, new ForumPostEditDto { UserId = 3, Content = "Edited." });
        Assert.Equal("Edited.", edited.Value!.Content);
        // The second edit stores HTML with an escaped entity and a bold tag.
        var marked = await Forum.EditPostAsync(post.Value.Id, new ForumPostEditDto { UserId = 3, Content = "<p>1 &lt; 2 <strong>bold</strong></p>" });
        // After decoding, the outer paragraph is gone while the escaped "&lt;" and the strong tag
        // are kept as written.
        Assert.Equal("1 &lt; 2 <strong>bold</strong>", ClientHelpers.DecodeHTMLFromBBCode(marked.Value!.Content));
        // A new thread in category 2 must then show up in that category's list and in a
        // Threads-tab search for a word of its subject.
        var created = await Forum.CreateThreadAsync(new ForumThreadAddDto { UserId = 3, CategoryId = 2, Subject = "Compact mode", Content = "Please." });
        Assert.Contains(await Forum.GetCategoryAsync(2), t => t.Id == created.Value!.Id);
        Assert.Contains(await Forum.SearchForumAsync("Compact", ForumSearchTabsConstants.Threads), r => r.Thread.Id == created.Value!.Id);
    }

    [Fact]
    public async Task Forum_VoteCountsOncePerUserAndCanBeTakenBack()
    {
        await SignIn("kai", "Cytavan#Kai3");
        // Re-fetches thread 4 on each call and blocks on Result, so it sees the server's current
        // like count for post 7 rather than a copy held by the test.
        int Likes() => Forum.GetThreadAsync(4).Result.Posts.Single(p => p.Id == 7).Likes;
        var before = Likes();
        // The first upvote raises the count by one.
        Assert.True(await Forum.VoteOnPostAsync(7, true));
        Assert.Equal(before + 1, Likes());
        // Voting the same way again still returns true but takes the vote back, so the count
        // returns to its earlier value.
        Assert.True(await Forum.VoteOnPostAsync(7, true));
        Assert.Equal(before, Likes());
    }

    [Fact]
    public async Task Forum_OnlyTheCreatorEditsAPost()
    {
        await SignIn("kai", "Cytavan#Kai3");
        // Post 7 is not kai's, so the edit is refused with an error code instead of an exception.
        var result = await Forum.EditPostAsync(7, new ForumPostEditDto { UserId = 3, Content = "Not mine." });
        // The error code is the full name of the NotAuthorized member.
        Assert.Equal(AuthorizationErrors.NotAuthorized.GetFullName(), result.ErrorCode);
    }

    [Fact]
    public async Task Forum_BannedUserIsRefusedWithTheBannedOverlaysCode()
    {
        await SignIn("muted", "Cytavan#Muted4");
        var post = await Forum.CreatePostAsync(2, new ForumPostAddDto { UserId = 4, ThreadId = 2, Content = "Hello?" });
        var thread = await Forum.CreateThreadAsync(new ForumThreadAddDto { UserId = 4, CategoryId = 2, Subject = "Hi", Content = "Hello?" });
        // Both refusals carry a code that MapExeptionMessageToFieldname turns into a pair whose
        // first item is the banned-from-forum header.
        Assert.All([post.ErrorCode, thread.ErrorCode], code => Assert.Equal(ErrorConstants.BannedFromForumErrorHeader, ExceptionHelpers.MapExeptionMessageToFieldname(code!).Item1));
        // Voting reports the refusal only as false.
        Assert.False(await Forum.VoteOnPostAsync(3, true));
    }

    [Theory]
    [InlineData(ForumSearchTabsConstants.All, new[] { ForumSearchResultType.Category, ForumSearchResultType.Post })]
    [InlineData(ForumSearchTabsConstants.Posts, new[] { ForumSearchResultType.Post })]
    public async Task Forum_SearchTabPicksResultTypes(string tab, ForumSearchResultType[] types)
    {
        await SignIn("kai", "Cytavan#Kai3");
        var results = await Forum.SearchForumAsync("request", tab);
        // Distinct then Order sorts result types by enum value, so each expected array must list
        // its types in that ascending order.
        Assert.Equal(types, results.Select(r => r.ResultType).Distinct().Order());
    }

    /// <summary>
    /// Built on the same Auth provider as the forum service.
    /// </summary>
    private static readonly GameRequestClientService Requests = new(Auth, NullLogger<GameRequestClientService>.Instance, null!);
    private static readonly GamePlatformRequestService Platforms = new(Auth, NullLogger<Cytavan.Client.Data.CytavanApiGamePlatformRequestClient>.Instance);
    /// <summary>
    /// Lazy runs the upgrade once per test run: it logs the demo account in at the store, saves
    /// billing data, sets up a card payment for membership 4 and marks its payment intent paid. It
    /// returns true so callers can assert on Value, which forces the upgrade to run.
    /// </summary>
    private static readonly Lazy<bool> DemoPremium = new(() =>
    {
        var a = ApiServerFixture.Store.LogIn(new UserLoginDto { LoginName = "demo", Password = "Cytavan#Demo1" }).Account!;
        ApiServerFixture.Store.SaveBilling(a, "Demo", "User", "1000", a.User.CountryId, null);
        ApiServerFixture.Store.MarkPurchasePaid(ApiServerFixture.Store.SetupPayment(a, new PaymentSetupDto { MembershipId = 4, PaymentMethod = "card" }).PaymentIntent!);
        return true;
    });

    private static async Task<UserDto> SignInPremium()
    {
        Assert.True(DemoPremium.Value);
        await SignIn("demo", "Cytavan#Demo1");
        // Returns the static current user, the same object the vote helper adjusts and the test
        // later checks.
        return CytavanClientAuthenticationStateProvider.CurrentUser!;
    }

    [Fact]
    public async Task GameRequests_ListVoteAndUnvote()
    {
        var user = await SignInPremium();
        var listener = new PageEventsListener();
        // Fetches request 1 fresh from the API on each call and blocks on the result.
        GameRequestDto? Request(long id) => Requests.GetFromApiByIdAsync(id).Result;
        var request = Request(1)!;
        using var helper = new GameRequestVoteHelper(listener, Requests, _ => request, NullLogger<GameRequestVoteHelper>.Instance);
        Assert.Contains(await Requests.GetFromApiAsync(), r => r.Id == 1);
        // Vote count and point balance are recorded before voting so both can be checked once the
        // vote is removed.
        var (votes, points) = (request.VotesCount, user.GameRequestPoints);
        // Casts one vote from the current user.
        await helper.VoteAsync(user, request, 1);
        Assert.Equal(votes + 1, Request(1)!.VotesCount);
        Assert.Equal(votes + 1, request.VotesCount);
        // Removing the vote must bring the server count back and return the point to the user
        // object.
        await helper.RemoveVoteAsync(user, request);
        Assert.Equal(votes, Request(1)!.VotesCount);
        Assert.Equal(points, user.GameRequestPoints);
    }

    [Fact]
    public async Task GameRequests_FreeAccountCannotVote()
    {
        await SignIn("kai", "Cytavan#Kai3");
        // kai has a free account, so voting fails; any exception type passes.
        await Assert.ThrowsAnyAsync<Exception>(() => Requests.VoteOnGameRequestAsync(new GameRequestVoteDto { GameRequestId = 1 }));
    }

    [Fact]
    public async Task GameRequests_NewRequestOpensAThreadInTheRequestCategoryOrNamesWhyNot()
    {
        await SignInPremium();
        // Builds a thread in the game-request category whose subject is the game's name, which is
        // how a game request is filed through the forum.
        static ForumThreadAddDto Request(string game) => new() { UserId = 1, CategoryId = ApiStore.GameRequestCategoryId, Subject = game, Content = "Store: Steam" };
        var result = await Forum.CreateThreadAsync(Request("Quiet Meadow"));
        Assert.Contains(await Forum.GetCategoryAsync(ApiStore.GameRequestCategoryId), t => t.Id == result.Value!.Id);
        // Files a request for the game and returns the second item of the mapped error code, which
        // names the rule that refused it.
        async Task<string> Refusal(string game) => ExceptionHelpers.MapExeptionMessageToFieldname((await Forum.CreateThreadAsync(Request(game))).ErrorCode!).Item2;
        // Neon Drift is refused as an existing game.
        Assert.Equal(GameRequestErrors.GameAlreadyExists.GetFullName(), await Refusal("Neon Drift"));
        Assert.Equal(GameRequestErrors.PendingRequestAlreadyExists.GetFullName(), await Refusal("Quiet Meadow"));
    }

    [Fact]
    public async Task GameRequests_StateAndReasonForTheChips()
    {
        await SignIn("kai", "Cytavan#Kai3");
        var declined = (await Requests.GetFromApiByIdAsync(3))!;
        // Request 3 must be NotPossible with the raw reason value 3.
        Assert.Equal((GameRequestStates.NotPossible, (GameRequestReasons?)3), (declined.RequestState, declined.RequestReason));
        // Platform vote info for game 1001, narrowed to platform request 2.
        var platform = (await Platforms.GetGamePlatformRequestVoteInfo(1001)).Single(p => p.GamePlatformRequestId == 2);
        // That platform request is declined for anti-cheat and cannot be voted on.
        Assert.Equal((GamePlatformRequestStates.Declined, GamePlatformRequestDeclineReasons.AntiCheat, false), (platform.RequestState, platform.RequestDeclineReason, platform.UserCanVote));
    }

    [Fact]
    public async Task PlatformRequests_VoteAndRemoveVote()
    {
        await SignInPremium();
        // Voting for platform 2 on game 1001 returns the updated list, from which the platform 2
        // entry is picked.
        var voted = (await Platforms.VoteOnGamePlatformRequestAsync(1001, 2)).Single(p => p.PlatformId == 2);
        Assert.True(voted.UserCanRemoveVote);
        // Removal uses the request id taken from the voted entry rather than the platform id.
        var removed = (await Platforms.RemoveVoteOnGamePlatformRequestAsync(1001, voted.GamePlatformRequestId)).Single(p => p.PlatformId == 2);
        // After removal the count is one lower than just after voting, and voting is allowed
        // again.
        Assert.Equal((voted.VoteCount - 1, true), (removed.VoteCount, removed.UserCanVote));
    }
}
