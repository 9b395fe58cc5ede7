using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Windows.AppLifecycle;
using Cytavan.Client.Data.Objects.Messages;

namespace Cytavan.Client;

/// <summary>The Windows head (MAUI + WebView2); it is not part of the Linux build.</summary>
public static partial class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // One instance: a second start hands its activation (e.g. a link's path) to the running one and ends.
        var mainInstance = AppInstance.FindOrRegisterForKey("CYTAVAN");
        if (!mainInstance.IsCurrent)
        {
            mainInstance.RedirectActivationToAsync(AppInstance.GetCurrent().GetActivatedEventArgs()).AsTask().Wait();
            Process.GetCurrentProcess().Kill();
        }
        mainInstance.Activated += AppInstance_Activated;

        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddCytavanClientServices();

        // Closing the window asks the client to quit (it prepares for exit first), unless the updater closes it.
        builder.ConfigureLifecycleEvents(events => events.AddWindows(windows => windows.OnWindowCreated(window =>
            window.AppWindow.Closing += (_, args) =>
            {
                if (_quitWithoutClosePromptRequested)
                    return;
                args.Cancel = true;
                WeakReferenceMessenger.Default.Send(new ClosingRequestedMessage());
            })));

        return builder.Build();
    }
}
