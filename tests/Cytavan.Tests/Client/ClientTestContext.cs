using Bunit;
using Cytavan.Client;
using Microsoft.Extensions.DependencyInjection;

namespace Cytavan.Tests.Client;

/// <summary>bUnit context with the client's own registrations (as the host makes them) and loose JS interop.</summary>
public abstract class ClientTestContext : BunitContext, IAsyncLifetime
{
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected ClientTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddCytavanClientServices();
    }
}
