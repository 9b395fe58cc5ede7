using Cytavan.Models.Achievements;

namespace Cytavan.Client.Services.Interfaces;

public interface IAchievementService
{
    /// <summary>Get all Achievements (Medals and Skins) with Infos about the UA connection and if the user owns them.</summary>
    Task<List<AchievementDto>> GetAchievementOverviewAsync();

    /// <summary>Tells the server that he notified the user about the achievement</summary>
    Task UserAchievementsMarkAsNotified();

    /// <summary>
    /// Flips the selection for one achievement id, so calling it twice restores the earlier state.
    /// </summary>
    Task ToggleAchievementSelected(long achievementId);
}
