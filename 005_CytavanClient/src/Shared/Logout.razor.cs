/*
 * Signs the user out whenever the /logout route is initialised. First it tries to track a logout
 * event. Then it awaits the authentication provider's logout, stops the app and overlay connection
 * servers, and resets the overlay service. Finally it sends the browser to /login.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MobileAppConnectivity;
using OverlayConnectivity;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;

namespace Cytavan.Client.Shared;

[Route("/logout")]
public class Logout : ComponentBase
{
    [Inject] private NavigationManager _navManger { get; init; }

    [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }

    [Inject] private AppServer _appConnectionServer { get; init; }

    [Inject] private OverlayServer _overlayConnectionServer { get; init; }

    [Inject] private IOverlayService _overlayService { get; init; }

    [Inject] private IJSRuntime _jsRuntime { get; init; }

    protected override async Task OnInitializedAsync()
    {
        // Tracking is best-effort, so a failing JS call does not stop the sign-out steps below.
        try
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionUserLogout, null, null);
        }
        catch (JSException)
        {
        }

        // This is awaited, so sign-out finishes before the connections are stopped and before
        // navigation.
        await _authenticationStateProvider.LogoutAsync();

        _appConnectionServer.Stop();
        _overlayConnectionServer.Stop();
        _overlayService.Reset();

        // The second argument forces a full reload rather than a client-side route change, so
        // /login is loaded fresh.
        _navManger.NavigateTo("/login", true);
    }
}
