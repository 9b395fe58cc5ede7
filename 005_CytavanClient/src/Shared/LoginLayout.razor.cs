/*
 * Hosts the login screens: when it starts, it sets the window title bar colours and arranges for
 * the app to quit on a close request, and it renders the page inside a centred full-screen
 * container. OnInitializedAsync broadcasts a TitleBarUpdateMessage and registers a
 * ClosingRequestedMessage handler through the shared WeakReferenceMessenger. Dispose removes that
 * handler. BuildRenderTree places the MudBlazor theme, dialog, snackbar and popover providers
 * ahead of the layout that wraps Body.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects.Messages;

namespace Cytavan.Client.Shared;

public class LoginLayout : LayoutComponentBase, IDisposable
{
    public void Dispose()
    {
        // Dropping every registration for this instance stops a later close request from reaching
        // a layout that is no longer shown.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        GC.SuppressFinalize(this);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Null is passed instead of a skin, so the title bar colours here do not depend on a
        // user's skin setting.
        var titleBarColors = SkinConstants.GetSkinTitlebarColors(null);
        WeakReferenceMessenger.Default.Send(new TitleBarUpdateMessage
        {
            BackgroundColor = titleBarColors.BackgroundColor,
            IconColor = titleBarColors.IconColor
        });

        // While this layout is registered, a close request quits the MAUI application. If
        // Application.Current is null, nothing happens.
        WeakReferenceMessenger.Default.Register<ClosingRequestedMessage>(this,
            async (recipient, message) => { Microsoft.Maui.Controls.Application.Current?.Quit(); });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The providers sit outside MudLayout, so dialogs, snackbars and popovers opened by the
        // login page have a host.
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddComponentParameter(1, "Theme", Cytavan.FrontendComponents.CytavanTheme.CytavanTheme.StandardClientTheme);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");
        builder.OpenComponent<MudDialogProvider>(3);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n");
        builder.OpenComponent<MudSnackbarProvider>(5);
        builder.CloseComponent();
        builder.OpenComponent<MudPopoverProvider>(18);
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");

        builder.OpenComponent<MudLayout>(7);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.AddMarkupContent(9, "<div class=\"bg-image\" b-1a353uo8av></div>\r\n    ");
            layoutBuilder.OpenComponent<MudMainContent>(10);
            layoutBuilder.AddComponentParameter(11, "Class", "pt-0 d-flex align-center justify-center full-screen");
            layoutBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<MudContainer>(13);
                mainBuilder.AddComponentParameter(14, "MaxWidth", MaxWidth.ExtraLarge);
                mainBuilder.AddComponentParameter(15, "Class", "my-0 px-0");
                mainBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(containerBuilder =>
                {
                    // Body is the routed page. It is nested as MudLayout, then MudMainContent,
                    // then an extra-large MudContainer.
                    containerBuilder.AddContent(17, Body);
                }));
                mainBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
