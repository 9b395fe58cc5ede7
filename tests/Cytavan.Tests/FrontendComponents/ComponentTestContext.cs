using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MudBlazor.Services;

namespace Cytavan.Tests.FrontendComponents;

/// <summary>
/// bUnit context with MudBlazor's services, loose JS interop and a localizer that returns its key
/// followed by the arguments ("key:1,2"), so tests can see which text a component asks for. MudBlazor's
/// services only dispose asynchronously, so xunit 2 disposes the context through IAsyncLifetime.
/// </summary>
public abstract class ComponentTestContext : BunitContext, IAsyncLifetime
{
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected ComponentTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddSingleton<IStringLocalizer, KeyLocalizer>();
        Services.AddSingleton(typeof(IStringLocalizer<>), typeof(KeyLocalizer<>));
    }
}

public class KeyLocalizer : IStringLocalizer
{
    public LocalizedString this[string name] => new(name, name, true);
    public LocalizedString this[string name, params object[] arguments] => new(name, $"{name}:{string.Join(",", arguments)}", true);
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => [];
}

public class KeyLocalizer<T> : KeyLocalizer, IStringLocalizer<T>;
