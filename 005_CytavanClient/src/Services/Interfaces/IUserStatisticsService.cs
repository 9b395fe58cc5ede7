namespace Cytavan.Client.Services.Interfaces;

/// <summary>Records game starts, play time and cheat activations of the running game for the statistics upload.</summary>
public interface IUserStatisticsService
{
    Task RecordGameStarted(long gameId, string platformName);

    Task RecordGameStopped();

    Task RecordCheatActivated(long gameId, long cheatId, string platformName);

    Task RecordCheatActivationStarted(long gameId, long cheatId, string platformName);
}
