namespace Cytavan.Client.Data.Constants;

/// <summary>Timing of the play-time loop in UserStatisticsService.</summary>
public static class StatisticsConstants
{
    /// <summary>How often the loop wakes to check the intervals below and a stop.</summary>
    public static readonly TimeSpan GameStatsLoopDelay = TimeSpan.FromSeconds(1);

    /// <summary>Play time is added to the stored statistics once per interval.</summary>
    public static readonly TimeSpan GameStatsTrackingInterval = TimeSpan.FromMinutes(1);

    /// <summary>The stored statistics are uploaded once per interval, and when the game stops.</summary>
    public static readonly TimeSpan GameStatsUploadInterval = TimeSpan.FromMinutes(10);
}
