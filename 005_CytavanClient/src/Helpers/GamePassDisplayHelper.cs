/*
 * Decides how a game's pass window is shown: whether it is in the pass right now, and the tooltip
 * text and CSS class for a start or end within the next 14 days.
 */
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Helpers;

internal static class GamePassDisplayHelper
{
    /// <summary>
    /// Both bounds are exclusive and a null date makes its comparison false, so missing dates mean
    /// not in the pass.
    /// </summary>
    public static bool IsInGamePassCurrently(DateTime? gamePassStartDate, DateTime? gamePassEndDate)
        => gamePassStartDate < DateTime.UtcNow && gamePassEndDate > DateTime.UtcNow;

    public static string GetTooltipText(
        IStringLocalizer localizer,
        DateTime? gamePassStartDate,
        DateTime? gamePassEndDate)
    {
        // A start within 14 days wins over an end within 14 days; neither case gives an empty
        // string.
        if (gamePassStartDate > DateTime.UtcNow && gamePassStartDate < DateTime.UtcNow.AddDays(14))
        {
            return localizer["game_pass_coming_soon_text"];
        }

        if (gamePassEndDate > DateTime.UtcNow && gamePassEndDate < DateTime.UtcNow.AddDays(14))
        {
            return localizer["game_pass_leaving_soon_text"];
        }

        return string.Empty;
    }

    public static string GetClassName(DateTime? gamePassStartDate, DateTime? gamePassEndDate)
    {
        if (gamePassStartDate > DateTime.UtcNow && gamePassStartDate < DateTime.UtcNow.AddDays(14))
        {
            return "game-card-game-pass-start-flare";
        }

        if (gamePassEndDate > DateTime.UtcNow && gamePassEndDate < DateTime.UtcNow.AddDays(14))
        {
            return "game-card-game-pass-end-flare";
        }

        return string.Empty;
    }
}
