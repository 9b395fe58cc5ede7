/*
 * Relays vote and unvote notifications for game requests to every subscriber, holding no state
 * besides the handler lists.
 */
namespace Cytavan.Client.Helpers;

public class PageEventsListener
{
    public event Action<long, int>? RequestVoted;

    public event Action<long>? RequestUnvoted;

    public void NotifyRequestVoted(long requestId, int amount)
    {
        RequestVoted?.Invoke(requestId, amount);
    }

    public void NotifyRequestUnvoted(long requestId)
    {
        RequestUnvoted?.Invoke(requestId);
    }
}
