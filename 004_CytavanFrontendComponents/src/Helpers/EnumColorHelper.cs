/*
 * Gives each game request state a fixed hex color for display.
 */
using System;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Helpers
{
    public static class EnumColorHelper
    {
        /// <summary>
        /// TeamChoice and Completed share the same green, and any state without an arm throws
        /// NotImplementedException.
        /// </summary>
        public static string GetColor(GameRequestStates status) => status switch {
            GameRequestStates.Requested => "#D0B02D",
            GameRequestStates.InProgress => "#41B2F8",
            GameRequestStates.TeamChoice => "#78E037",
            GameRequestStates.NotPossible => "#E75151",
            GameRequestStates.Completed => "#78E037",
            _ => throw new NotImplementedException()
        };
    }
}
