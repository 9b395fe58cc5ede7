/*
 * Wraps a required list of game search entries in a public field.
 */
using System.Collections.Generic;

namespace Cytavan.Client.Data.Objects.Messages
{
    internal class GamesLoadedMessage
    {
        public required List<GameSearchEntry> GameList;
    }
}
