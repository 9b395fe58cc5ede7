/*
 * Keeps a pending URL and a NavigationManager in static fields and navigates once both are
 * present, in whichever order they arrive.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Services;

internal static class MauiNavigatorService
{
    private static NavigationManager? _navigationManager;
    private static string? _url;

    public static void SetUrl(string url)
    {
        _url = url;
        NavigateIfPossible();
    }

    public static void SetNavigationManager(NavigationManager navigationManager)
    {
        _navigationManager = navigationManager;
        NavigateIfPossible();
    }

    private static void NavigateIfPossible()
    {
        if (_navigationManager is null || string.IsNullOrEmpty(_url))
        {
            return;
        }

        // The URL is cleared before navigating, so each URL is used at most once.
        var url = _url;
        _url = null;
        _navigationManager.NavigateTo(url, true);
    }
}
