/*
 * Describes one platform that can be requested for a game, together with its vote state.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Objects
{
    internal class PlatformRequestOption
    {
        /// <summary>
        /// The id, name, icon, state and decline reason are init-only and fixed once the object is
        /// built. The vote count and the two vote flags can still be changed afterwards.
        /// </summary>
        public long? GamePlatformRequestId { get; init; }
        public long PlatformId { get; init; }
        public required string Name { get; init; }
        public string? IconUri { get; init; }
        public int VoteCount { get; set; }
        public bool UserCanVote { get; set; }
        public bool CanRemoveVote { get; set; }
        public GamePlatformRequestStates RequestState { get; init; }
        public GamePlatformRequestDeclineReasons? DeclineReason { get; init; }
    }
}
