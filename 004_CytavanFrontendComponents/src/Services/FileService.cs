/*
 * Starts browser downloads from a URL through a JavaScript module that is imported on the first
 * download and reused afterwards; DisposeAsync releases that module only if it was imported.
 */
using Microsoft.JSInterop;

namespace Cytavan.FrontendComponents.Services;

public class FileService : IAsyncDisposable
{
    private readonly IJSRuntime _jsRuntime;

    private Lazy<IJSObjectReference> _fileJsRef = new();

    public FileService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }
    public async Task DownloadFileFromUrlAsync(string url, string fileName)
    {
        await WaitForReference();
        await _fileJsRef.Value.InvokeVoidAsync("downloadFromUrl", url, fileName);
    }
    public async ValueTask DisposeAsync()
    {
        if (_fileJsRef.IsValueCreated)
        {
            // A lost browser connection during disposal is ignored.
            try
            {
                await _fileJsRef.Value.DisposeAsync();

            }
            catch (JSDisconnectedException)
            {
            }
        }

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Replacing the Lazy with one built from the imported module makes IsValueCreated true, which
    /// both this check and DisposeAsync rely on.
    /// </summary>
    private async Task WaitForReference()
    {
        if (!_fileJsRef.IsValueCreated)
        {
            var module =await _jsRuntime.InvokeAsync<IJSObjectReference>(
            "import", "./_content/Cytavan.FrontendComponents/js/file-download.js");

            _fileJsRef = new Lazy<IJSObjectReference>(module);
        }
    }
}
