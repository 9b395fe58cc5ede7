/*
 * Stores and removes values in browser cookies through a JavaScript module that is imported on
 * first use and reused after that. Each call first awaits WaitForReference, and disposal releases
 * the module only if it was imported.
 */
using Microsoft.JSInterop;
using Cytavan.Client.Services.Interfaces;
using System.Text.Json;

namespace Cytavan.Client.Services;

public class CookieStorageAccessorClient : IStorageAccessorClient, IAsyncDisposable
{
    private Lazy<IJSObjectReference> _accessorJsRef = new();
    private readonly IJSRuntime _jsRuntime;

    public CookieStorageAccessorClient(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// The value is serialized to JSON before it goes to JavaScript, so the script gets a string
    /// for any T.
    /// </summary>
    public async Task SetValueAsync<T>(string key, T value)
    {
        await WaitForReference();
        await _accessorJsRef.Value.InvokeVoidAsync("setToken", key, JsonSerializer.Serialize(value));
    }

    public async Task RemoveValueAsync(string key)
    {
        await WaitForReference();
        await _accessorJsRef.Value.InvokeVoidAsync("removeToken", key);
    }

    public async ValueTask DisposeAsync()
    {
        if (_accessorJsRef.IsValueCreated)
        {
            await _accessorJsRef.Value.DisposeAsync();
        }

        GC.SuppressFinalize(this);
    }

    private async Task WaitForReference()
    {
        // The starting Lazy has no factory, so its Value must not be read before this replacement.
        // The replacement wraps the imported module so later calls can skip the import.
        if (!_accessorJsRef.IsValueCreated)
        {
            var module = await _jsRuntime.InvokeAsync<IJSObjectReference>(
                "import", "/js/cookie-storage-accessor.js");

            _accessorJsRef = new Lazy<IJSObjectReference>(module);
        }
    }
}
