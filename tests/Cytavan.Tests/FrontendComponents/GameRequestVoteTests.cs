/*
 * Renders the vote control for a Requested game request with a chosen account type and point
 * balance, recording the amount each click sends to OnVoteClick. The tests show that a premium
 * user with two points may cast a double vote. A free user is held to single votes, and a user
 * with no points cannot vote at all.
 */
using Bunit;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.Tests.FrontendComponents;

public class GameRequestVoteTests : ComponentTestContext
{
    /// <summary>
    /// Every call renders a fresh component with a new user, all appending to the same votes list.
    /// </summary>
    static IRenderedComponent<GameRequestVote> Vote(BunitContext ctx, AccountTypes account, int points, List<int> votes) =>
        ctx.Render<GameRequestVote>(p => p
            .Add(c => c.GameRequest, new GameRequestDto { RequestState = GameRequestStates.Requested })
            .Add(c => c.User, new UserDto { AccountType = account, GameRequestPoints = points })
            .Add(c => c.OnVoteClick, votes.Add));

    [Fact]
    public void Premium_users_with_two_points_may_double_vote()
    {
        var votes = new List<int>();
        var cut = Vote(this, AccountTypes.Premium, 2, votes);

        // The third overlay button casts a two-point vote.
        cut.FindAll(".game-request-votes__overlay__btn")[2].Click();

        Assert.Equal(new[] { 2 }, votes);
        Assert.DoesNotContain("vote-disabled", cut.Find(".game-request-votes").ClassName);
    }

    [Fact]
    public void Free_users_vote_once_and_without_points_not_at_all()
    {
        var votes = new List<int>();
        var free = Vote(this, AccountTypes.Free, 2, votes);
        // For a free user the double-vote click sends nothing and the single-vote click sends 1.
        free.FindAll(".game-request-votes__overlay__btn")[2].Click();
        free.FindAll(".game-request-votes__overlay__btn")[1].Click();

        // A premium user with zero points sends nothing, so the list holds only the free user's
        // single vote.
        Vote(this, AccountTypes.Premium, 0, votes).FindAll(".game-request-votes__overlay__btn")[1].Click();

        Assert.Equal(new[] { 1 }, votes);
    }
}
