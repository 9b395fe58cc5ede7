using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Components.GameDetails;

/// <summary>
/// Provides display helpers for game platforms.
/// </summary>
internal static class GamePlatformDisplay
{
    /// <summary>
    /// Returns the display name for a platform.
    /// </summary>
    /// <param name="game">The game details model.</param>
    /// <param name="platform">The platform to get the display name for.</param>
    /// <param name="localizer">The localizer used for localized platform labels.</param>
    /// <returns>
    /// The displayed platform name.
    /// </returns>
    internal static string GetName(GameDetailsModel game, GamePlatformDto platform, IStringLocalizer localizer)
    {
        // Only the Microsoft Store gets the label, and only when the game also lists Game Pass;
        // it is prepended with no separator.
        if (platform.Id == (long)GamePlatforms.MicrosoftStore)
        {
            if (game.Platforms.Any(p => p.Id == (long)GamePlatforms.GamePass))
            {
                return localizer["game_pass_additional_platform_text"] + platform.Name;
            }
        }

        return platform.Name;
    }
}
