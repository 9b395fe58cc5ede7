/*
 * Holds an optional id, a game flag defaulting to false, and a query string.
 */
namespace Cytavan.Client.Data.Objects.Messages
{
    internal class GameSelectedMessage
    {
        public long? Id { get; set; }
        public bool IsGame { get; set; } = false;
        public string? QueryString { get; set; }
    }
}
