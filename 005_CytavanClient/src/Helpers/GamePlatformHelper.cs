/*
 * Returns the GamePlatforms member name for an id, or "UnknownPlatformName" when none matches.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Client.Helpers;

internal static class GamePlatformHelper
{
    public static string GetPlatformName(long platformId)
        => Enum.GetName((GamePlatforms)platformId) ?? "UnknownPlatformName";
}
