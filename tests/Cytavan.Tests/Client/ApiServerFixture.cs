using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Cytavan.ApiServer;

// The client keeps its sign-in state in statics, so test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cytavan.Tests.Client;

/// <summary>
/// Starts the API stand-in in-process on a free loopback port and points the client at it (and its data folder at a
/// temporary one) before anything reads GlobalConfigs.
/// </summary>
public static class ApiServerFixture
{
    public static ApiStore Store { get; private set; } = null!;
    public static string BaseUri { get; private set; } = null!;

    [ModuleInitializer]
    internal static void Start()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseUri = $"http://127.0.0.1:{port}/";
        var home = Directory.CreateTempSubdirectory("cytavan-tests").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        Environment.SetEnvironmentVariable("CYTAVAN_API_URI", BaseUri);
        Environment.SetEnvironmentVariable("CYTAVAN_UPDATER_URI", $"{BaseUri}auto-updater/appcast.xml");
        Microsoft.Maui.Storage.SecureStorage.FilePath = Path.Combine(home, "CYTAVAN", "data", "securestorage.json");
        Store = ApiStore.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        ApiEndpoints.Create(["--urls", BaseUri.TrimEnd('/')], Store).StartAsync().GetAwaiter().GetResult();
    }
}
