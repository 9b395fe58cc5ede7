/*
 * Sends game request votes and vote removals to the server, then keeps the shown requests and the
 * user's points in step. After a call succeeds it adjusts the user's points and raises a
 * notification on the shared PageEventsListener; each helper subscribed there, including this one,
 * finds its own copy of the request through the supplied lookup, updates counts and reaction, and
 * raises OperationFinished so the page can redraw. Dispose detaches it from the listener.
 */
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Constants;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.Client.Helpers;

public class GameRequestVoteHelper : IDisposable
{
    private readonly PageEventsListener _pageEventsListener;
    private readonly IGameRequestClientService _gameRequestService;
    /// <summary>
    /// Finds the page's request object by id; returning null makes the event handlers ignore that
    /// request.
    /// </summary>
    private readonly Func<long, GameRequestDto?> _getGameRequest;
    private readonly ILogger<GameRequestVoteHelper> _logger;

    public event Action? OperationFinished;

    public GameRequestVoteHelper(
        PageEventsListener pageEventsListener,
        IGameRequestClientService gameRequestService,
        Func<long, GameRequestDto?> getGameRequest,
        ILogger<GameRequestVoteHelper> logger)
    {
        _pageEventsListener = pageEventsListener;
        _gameRequestService = gameRequestService;

        _pageEventsListener.RequestVoted += RequestVoted;
        _pageEventsListener.RequestUnvoted += RequestUnvoted;

        _getGameRequest = getGameRequest;
        _logger = logger;
    }

    /// <summary>
    /// Does nothing without a user. Points are deducted only after the server call returns; any
    /// exception is logged and swallowed, leaving points and counts unchanged.
    /// </summary>
    public async Task VoteAsync(UserDto? user, GameRequestDto request, int amount)
    {
        if (user is null)
        {
            return;
        }

        try
        {
            var params_ = new GameRequestVoteDto
            {
                GameRequestId = request.Id,
                IsDoubleVote = amount == GameRequestConstants.DoubleVoteAmount
            };

            await _gameRequestService.VoteOnGameRequestAsync(params_);

            user.GameRequestPoints -= amount;
            _pageEventsListener.NotifyRequestVoted(request.Id, amount);
        }
        catch (Exception ex)
        {
            _logger.LogError("{Message}", ex.Message);
        }
    }

    public async Task RemoveVoteAsync(UserDto? user, GameRequestDto request)
    {
        if (user is null)
        {
            return;
        }

        try
        {
            await _gameRequestService.RemoveVoteOnGameRequestAsync(request.Id);

            // Refunds the votes recorded on the request's UserReaction, or 0 when there is none.
            user.GameRequestPoints += request.UserReaction?.VotesCount ?? 0;
            _pageEventsListener.NotifyRequestUnvoted(request.Id);
        }
        catch (Exception ex)
        {
            _logger.LogError("{Message}", ex.Message);
        }
    }

    private void RequestVoted(long requestId, int amount)
    {
        var gameRequest = _getGameRequest?.Invoke(requestId);
        if (gameRequest is null)
        {
            return;
        }

        gameRequest.VotesCount += amount;
        gameRequest.UserReaction = new UserGameRequestReactionDto
        {
            VoteStartDate = DateTime.UtcNow,
            VotesCount = amount
        };

        OperationFinished?.Invoke();
    }

    private void RequestUnvoted(long requestId)
    {
        var gameRequest = _getGameRequest?.Invoke(requestId);
        if (gameRequest is null)
        {
            return;
        }

        // Subtracts the user's own votes and zeroes the reaction's count rather than removing the
        // reaction.
        gameRequest.VotesCount -= gameRequest.UserReaction?.VotesCount ?? 0;

        if (gameRequest.UserReaction is not null)
        {
            gameRequest.UserReaction.VotesCount = 0;
        }

        OperationFinished?.Invoke();
    }

    public void Dispose()
    {
        _pageEventsListener.RequestVoted -= RequestVoted;
        _pageEventsListener.RequestUnvoted -= RequestUnvoted;

        GC.SuppressFinalize(this);
    }
}
