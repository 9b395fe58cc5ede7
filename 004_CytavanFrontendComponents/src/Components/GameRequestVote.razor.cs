/*
 * Decides which vote controls on a game request are usable and passes vote and remove-vote actions
 * to the parent through callbacks. Every availability and disabled flag is worked out again on
 * each read from the GameRequest and User parameters, mainly from the user's current vote count in
 * UserReaction; only the tabindex attribute is fixed once at initialization. The click and
 * Enter-key handlers re-check the matching availability flag. They then pass SingleVoteAmount or
 * DoubleVoteAmount to OnVoteClick and re-render. Removal goes either through the unvote overlay or
 * straight to OnRemoveVoteClick.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.FrontendComponents.Components;

public partial class GameRequestVote : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    
    [Parameter] public GameRequestDto GameRequest { get; set; } = null!;
    [Parameter] public UserDto? User { get; init; }
    [Parameter] public bool IsOverlay { get; set; }
    [Parameter] public EventCallback<int> OnVoteClick { get; init; }
    [Parameter] public EventCallback OnRemoveVoteClick { get; init; }
    
    private const string VoteActiveClass = "vote-active";
    private const string VoteUnavailableClass = "vote-unavailable";
    private const string VoteDisabledClass = "vote-disabled";
    private const string VoteOverlayBtnAvailableClass = "vote-overlay-btn-available";
    private const string DoubleVotedClass = "double-voted";
    
    /// <summary>
    /// A missing UserReaction counts as zero votes, and every check below treats zero as "not yet
    /// voted".
    /// </summary>
    private int _requestVotesCount =>
        GameRequest.UserReaction is not null ? GameRequest.UserReaction.VotesCount : 0;
    
    private bool _voted => _requestVotesCount == GameRequestConstants.SingleVoteAmount;
    private bool _doubleVoted => _requestVotesCount == GameRequestConstants.DoubleVoteAmount;
    /// <summary>
    /// A null User makes the lifted comparison false, so with no user there is never a vote button.
    /// For example, zero votes and one point gives true.
    /// </summary>
    private bool _isVoteBtnAvailable => _requestVotesCount == 0 && User?.GameRequestPoints > 0;
    /// <summary>
    /// Needs at least two points, so a premium user with zero votes and exactly one point can
    /// single vote but not double vote.
    /// </summary>
    private bool _isDoubleVoteBtnAvailable => User?.AccountType == AccountTypes.Premium &&
                                              _requestVotesCount == 0 && User?.GameRequestPoints > 1;

    /// <summary>
    /// Removal is allowed only within MaximumVoteRefundMinutes after VoteStartDate, compared in
    /// UTC. A null UserReaction or VoteStartDate gives a null date, and the comparison is then
    /// false.
    /// </summary>
    private bool _isRemoveVoteBtnAvailable => _requestVotesCount != 0 &&
                                              GameRequest.UserReaction?.VoteStartDate?
                                                  .AddMinutes(GameRequestConstants
                                                      .MaximumVoteRefundMinutes) >
                                              DateTime.UtcNow;

    private bool _isVoteUnavailable => !_isVoteBtnAvailable && !_isRemoveVoteBtnAvailable;

    private bool _isVoteDisabled
    {
        get
        {
            // Because && binds tighter than ||, the request-state and points checks disable voting
            // only while the user has no votes. A user who already voted stays enabled unless the
            // user is missing or on a Free account.
            if (User is null || User.AccountType == AccountTypes.Free ||
                GameRequest.RequestState is not (GameRequestStates.Completed or GameRequestStates.Requested) && _requestVotesCount == 0 ||
                User.GameRequestPoints is not > 0 && _requestVotesCount == 0) return true;

            // Before VotingStartDate, voting is disabled only for users who have not voted yet.
            return GameRequest.VotingStartDate >= DateTime.UtcNow && _requestVotesCount == 0;
        }
    }

    private GameRequestUnvoteOverlay _unvoteOverlay = new();
    
    private Dictionary<string, object> indexable = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // This runs once at initialization, so later parameter changes do not add or remove the
        // tabindex.
        if (IsOverlay && !_isVoteDisabled)
            indexable["tabindex"] = "0";
    }

    private async Task VoteAsync()
    {
        if (!_isVoteBtnAvailable)
            return;

        var requestVotesCount = GameRequestConstants.SingleVoteAmount;
        await OnVoteClick.InvokeAsync(requestVotesCount);
        // Re-renders after the parent has handled the vote so the derived flags are read again.
        StateHasChanged();
    }

    private async void VoteAsyncPressed(KeyboardEventArgs e)
    {
        if (!_isVoteBtnAvailable) return;
        // Only Enter and NumpadEnter trigger a vote; other keys are ignored.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            var requestVotesCount = GameRequestConstants.SingleVoteAmount;
            await OnVoteClick.InvokeAsync(requestVotesCount);
            StateHasChanged();
        }
    }

    private async Task DoubleVoteAsync()
    {
        if (!_isDoubleVoteBtnAvailable)
            return;

        var requestVotesCount = GameRequestConstants.DoubleVoteAmount;
        await OnVoteClick.InvokeAsync(requestVotesCount);
        StateHasChanged();
    }

    private async void DoubleVotePressed(KeyboardEventArgs e)
    {
        if (!_isDoubleVoteBtnAvailable) return;
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            var requestVotesCount = GameRequestConstants.DoubleVoteAmount;
            await OnVoteClick.InvokeAsync(requestVotesCount);
            StateHasChanged();
        }
    }

    private async Task RemoveVoteAsync()
    {
        if (!_isRemoveVoteBtnAvailable)
            return;
        await OnRemoveVoteClick.InvokeAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Opens _unvoteOverlay rather than calling OnRemoveVoteClick, whereas the keyboard handler
    /// below calls OnRemoveVoteClick directly.
    /// </summary>
    private async Task RemoveVoteButtonClicked()
    {
        if (!_isRemoveVoteBtnAvailable)
            return;
        await _unvoteOverlay.OpenAsync();
    }

    private async void RemoveVoteButtonPressed(KeyboardEventArgs e)
    {
        if (!_isRemoveVoteBtnAvailable) return;
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            await OnRemoveVoteClick.InvokeAsync();
            StateHasChanged();
        }
    }
}
