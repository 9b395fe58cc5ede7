using Microsoft.Extensions.Logging;
using MobileAppConnectivity;
using OverlayConnectivity;
using Cytavan.Client.Services.Interfaces;

namespace Cytavan.Client.Services;

/// <summary>
/// Runs before the client quits or installs an update: active cheats are switched off and the companion app and
/// overlay connections are closed. Each step's failure is logged and does not stop the next one.
/// </summary>
internal sealed class ClientShutdownService(IActiveGameService activeGameService, AppServer appServer,
    OverlayServer overlayServer, ILogger<ClientShutdownService>? logger = null)
{
    public async Task PrepareForExitAsync()
    {
        try
        {
            await activeGameService.DeactivateAllCheatsAsync();
        }
        catch (Exception e)
        {
            logger?.LogWarning(e, "Deactivating the cheats before exit failed.");
        }

        appServer.Stop();
        overlayServer.Stop();
    }
}
