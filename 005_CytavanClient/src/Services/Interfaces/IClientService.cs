namespace Cytavan.Client.Services.Interfaces;

/// <summary>
/// Returns bool rather than a task, so the restart request completes synchronously.
/// </summary>
public interface IClientService
{
    /// <summary>
    /// Calls the Windows/Linux/Steam Deck restart as administrator method that restart the app with admin rights.
    /// </summary>
    bool RestartAsAdmin(long gameId, long versionId);
}
