/*
 * Hosts a reCAPTCHA widget: after first render the injected service builds a dark, normal-size
 * captcha in the rendered element, then its success token and expiry events reach the parent
 * through OnSuccess and OnExpired.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.FrontendComponents.Services;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanReCaptcha : ComponentBase
{
    private ElementReference _captchaElement;
    
    [Inject] public ReCaptchaService CaptchaService { get; init; }
    [Parameter] public string SiteKey { get; init; }
    [Parameter] public string Class { get; init; }
    [Parameter] public EventCallback<string> OnSuccess { get; init; }
    [Parameter] public EventCallback OnExpired { get; init; }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once because _captchaElement is bound only after rendering, and subscribing again
        // would raise each callback repeatedly.
        if (firstRender)
        {
            await CaptchaService.CreateCaptcha(_captchaElement, SiteKey, "dark", "normal");
            CaptchaService.OnSuccess += Success;
            CaptchaService.OnExpired += Expired;
        }
    }

    private void Success(string response)
    {
        OnSuccess.InvokeAsync(response);
    }

    private void Expired()
    {
        OnExpired.InvokeAsync();
    }
}
