/*
 * Loads the SurveyJS interop JavaScript module on first use and calls its initSurvey function,
 * passing the element id, survey content, language and a .NET object reference.
 */
using Microsoft.JSInterop;
using Cytavan.Client.Data.Components;

namespace Cytavan.Client.Data.SurveyJs;

public class SurveyJsInterop(IJSRuntime jsRuntime) : IAsyncDisposable
{
    private readonly IJSRuntime _jsRuntime = jsRuntime;

    private Lazy<IJSObjectReference> _surveyJsReference = new();

    public async Task InitializeSurvey(string elementId, string content, string languageShort, DotNetObjectReference<SurveyContent> dotNetObjectReference)
    {
        await WaitForReference();

        await _surveyJsReference!.Value.InvokeVoidAsync("initSurvey", elementId, content, languageShort, dotNetObjectReference);
    }

    public async ValueTask DisposeAsync()
    {
        if (_surveyJsReference.IsValueCreated)
        {
            await _surveyJsReference.Value.DisposeAsync();
        }

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The import runs whenever the current holder reports no created value, and its result
    /// replaces the holder; DisposeAsync releases the module only when a value is reported as
    /// created.
    /// </summary>
    private async Task WaitForReference()
    {
        if (_surveyJsReference.IsValueCreated == false)
        {
            var module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", "/js/surveyjs-interop.js");
            _surveyJsReference = new Lazy<IJSObjectReference>(module);
        }
    }
}
