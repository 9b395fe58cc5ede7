/*
 * Shows one forum post and passes quote, edit and vote actions to the parent through callbacks. A
 * like or dislike click changes Post.ReactionByUser at once, but reporting waits on a one-shot
 * one-second timer that each further click restarts. When the timer fires, the reaction saved at
 * the first click of the burst is compared with the current one, and at most one vote callback is
 * raised.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.Models.Forum;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using System;

namespace Cytavan.FrontendComponents.Components.ForumThread;

public partial class CytavanForumPost : IDisposable
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Parameter]
    public required ForumPostDto Post { get; init; }

    [Parameter]
    public int Number { get; init; }

    [Parameter]
    public bool IsUserAuthorized { get; init; }

    [Parameter]
    public bool IsPostEditable { get; init; }

    [Parameter]
    public bool ThreadIsClosed { get; init; }

    [Parameter]
    public EventCallback<bool> OnVoteButtonClicked { get; init; }

    [Parameter]
    public EventCallback<ForumPostDto> OnQuoteButtonClicked { get; init; }

    [Parameter]
    public EventCallback<ForumPostDto> OnEditButtonClicked { get; init; }

    [Parameter]
    public bool IsQuoteHidden { get; init; }

    [Parameter]
    public bool DisplayHierarchy { get; init; }

    [Parameter]
    public RenderFragment PostHierarchy { get; init; }

    private bool _liked => Post.ReactionByUser == true;

    private bool _disliked => Post.ReactionByUser == false;

    /// <summary>
    /// Gives 1 only when the user's reaction is a like, otherwise 0; the dislike version below does
    /// the same for false.
    /// </summary>
    private int _likeMultiplicator => (Post.ReactionByUser == null) ? 0 : (Post.ReactionByUser.Value == true ? 1 : 0);

    private int _dislikeMultiplicator => (Post.ReactionByUser == null) ? 0 : (Post.ReactionByUser.Value == false ? 1 : 0);

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // With AutoReset false the timer fires once per burst. Its Elapsed handler runs off the
        // render thread, so SendLikeVoteAsync goes through InvokeAsync.
        _voteTimer = new(1000);
        _voteTimer.Elapsed += (sender, eventArgs) => SendLikeVoteAsync();
        _voteTimer.AutoReset = false;
    }

    private Timer _voteTimer = new();

    private bool? _startLikeState;

    private bool? _startDislikeState;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The flag makes the counter adjustment run once per component instance, so later
        // parameter sets don't subtract again. For example, Likes 5 with ReactionByUser true
        // becomes 4.
        if (Post is not null && !_isPostInitialized)
        {
            _isPostInitialized = true;
            Post.Likes -= _likeMultiplicator;
            Post.Dislikes -= _dislikeMultiplicator;
        }
    }

    private bool _isPostInitialized = false;

    private void OnLiked() => ApplyState(true);

    private void OnDisliked() => ApplyState(false);

    private void ApplyState(bool vote)
    {
        // A running timer means a burst is under way. Restarting it pushes the send back a full
        // second and keeps the start states from the burst's first click.
        if(_voteTimer.Enabled)
        {
            _voteTimer.Stop();
            _voteTimer.Start();
        }
        else
        {
            _startDislikeState = _disliked;
            _startLikeState = _liked;
            _voteTimer.Start();
        }
        
        // Toggle rules: with no reaction the vote is taken, clicking the current reaction clears
        // it, and clicking the other one switches it.
        if (Post.ReactionByUser is null)
        {
            Post.ReactionByUser = vote;
        }
        else if (Post.ReactionByUser.Value is false)
        {
            Post.ReactionByUser = vote is true ? true : null;
        }
        else
        {
            Post.ReactionByUser = vote is false ? false : null;
        }
    }

    private void SendLikeVoteAsync() => InvokeAsync(async () =>
    {
        // Liking and then unliking within the window leaves both states as they started, so
        // nothing is sent.
        if(_startLikeState == _liked && _startDislikeState == _disliked)
        {
            return;
        }
        else if(_startDislikeState == _disliked)
        {
            await OnVoteButtonClicked.InvokeAsync(true);
        }
        else if(_startLikeState == _liked)
        {
            await OnVoteButtonClicked.InvokeAsync(false);
        }
        else
        {
            // Both states changed, which is a switch: going from a like to a dislike sends false.
            await OnVoteButtonClicked.InvokeAsync(_liked);
        }
    });

    private async Task OnQuoteClick()
    {
        await OnQuoteButtonClicked.InvokeAsync(Post);
    }

    private async Task OnEditClick()
    {
        await OnEditButtonClicked.InvokeAsync(Post);
    }

    void IDisposable.Dispose()
    {
        // Releases the vote timer, which also stops it.
        _voteTimer?.Dispose();
        GC.SuppressFinalize(this);
    }
}
