/*
 * Renders a reCAPTCHA widget into an element through an imported JavaScript module and turns the
 * script's callbacks into OnSuccess and OnExpired events. The module is imported on the first
 * CreateCaptcha call and reused afterwards. Handlers need to be attached before the widget
 * reports, because an event raised with no subscriber is lost.
 */
using System.ComponentModel;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;

namespace Cytavan.FrontendComponents.Services;

public class ReCaptchaService(IJSRuntime jsRuntime) : IAsyncDisposable
{
    private Lazy<IJSObjectReference> _captchaJsRef = new();

    public event Action<string> OnSuccess;
    public event Action OnExpired;

    public async Task CreateCaptcha(ElementReference element, string siteKeyValue, string theme = "dark", string size = "normal")
    {
        await WaitForReference();
        // A new .NET object reference is passed on each call so the script can reach the
        // JSInvokable methods below.
        await _captchaJsRef.Value.InvokeVoidAsync(
            "googleRecaptcha",
            DotNetObjectReference.Create(this),
            element,
            siteKeyValue,
            theme,
            size
        );
    }
    
    [JSInvokable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void CallbackOnSuccess(string response)
    {
        OnSuccess?.Invoke(response);
    }

    [JSInvokable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void CallbackOnExpired()
    {
        OnExpired?.Invoke();
    }
    public async ValueTask DisposeAsync()
    {
        if (_captchaJsRef.IsValueCreated)
        {
            try
            {
                await _captchaJsRef.Value.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
        }

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Replacing the Lazy with one built from the module makes IsValueCreated true, so later calls
    /// and DisposeAsync use that same module.
    /// </summary>
    private async Task WaitForReference()
    {
        if (!_captchaJsRef.IsValueCreated)
        {
            var module =await jsRuntime.InvokeAsync<IJSObjectReference>(
                "import", "./_content/Cytavan.FrontendComponents/js/blazor-recaptcha.js");

            _captchaJsRef = new Lazy<IJSObjectReference>(module);
        }
    }
}
