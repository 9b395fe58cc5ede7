/*
 * Has no members, so only its type identifies it.
 */
namespace Cytavan.Client.Data.Objects.Messages
{
    internal class ClosingRequestedMessage
    {
    }
}
