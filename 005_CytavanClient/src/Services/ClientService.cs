using System.Diagnostics;
using Cytavan.Client.Services.Interfaces;

namespace Cytavan.Client.Services;

/// <summary>
/// Restarts the client with administrator rights (Windows asks through UAC), naming the game and version it was on;
/// the running client then quits.
/// </summary>
internal sealed class ClientService(ClientShutdownService shutdownService, ILogger<ClientService>? logger = null) : IClientService
{
    public bool RestartAsAdmin(long gameId, long versionId)
    {
        try
        {
            Process.Start(new ProcessStartInfo(Environment.ProcessPath!)
            {
                UseShellExecute = true,
                Verb = "runas",
                Arguments = $"--game-details {gameId}/version/{versionId}"
            });
        }
        catch (Exception e)
        {
            // The user declined the elevation or the client could not be started again.
            logger?.LogWarning(e, "Restarting the client as administrator failed.");
            return false;
        }

        shutdownService.PrepareForExitAsync().GetAwaiter().GetResult();
        Application.Current?.Quit();
        return true;
    }
}
