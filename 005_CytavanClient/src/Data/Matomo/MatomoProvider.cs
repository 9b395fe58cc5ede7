using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace Cytavan.Client.Data.Matomo;

/// <summary>
/// Starts the analytics tracker once the page is rendered and reports every navigation as a page change, with the
/// previous address as referrer. Renders nothing.
/// </summary>
public sealed class MatomoProvider : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    [Inject] private NavigationManager _navigationManager { get; init; } = null!;

    [Parameter] public string ApiUrl { get; set; } = string.Empty;
    [Parameter] public int SiteId { get; set; }
    [Parameter] public int SecondarySiteId { get; set; }

    private string _currentUrl = string.Empty;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        _currentUrl = _navigationManager.Uri;
        _navigationManager.LocationChanged += NavigationManager_LocationChanged;
        await MatomoProviderJs.Initialize(_jsRuntime, ApiUrl, SiteId, SecondarySiteId);
        await MatomoProviderJs.TriggerPageChange(_jsRuntime, string.Empty, _currentUrl);
    }

    private async void NavigationManager_LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        var referrer = _currentUrl;
        _currentUrl = e.Location;
        try
        {
            await MatomoProviderJs.TriggerPageChange(_jsRuntime, referrer, _currentUrl);
        }
        catch (JSException)
        {
            // A tracker that failed to load must not break navigation.
        }
    }

    public void Dispose() => _navigationManager.LocationChanged -= NavigationManager_LocationChanged;
}
