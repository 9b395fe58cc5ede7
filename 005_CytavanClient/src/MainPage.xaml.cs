/*
 * Hosts the Blazor web view on the main page and locks down its browser features once it is ready.
 * It keeps the underlying WebView2 so that a native back request, received through the messenger,
 * can step back through the web view's history.
 */
using System;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Data.Objects;
using Microsoft.Maui.Controls;
using System.CodeDom.Compiler;
using CommunityToolkit.Mvvm.Messaging;

namespace Cytavan.Client
{
    public partial class MainPage : ContentPage
    {
        private Microsoft.UI.Xaml.Controls.WebView2? _webView;
    
        public MainPage()
        {
            InitializeComponent();
            
            // WebView2 reads this variable to place its profile data in the configured folder.
            Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", GlobalConfigs.WebviewUserDataFolder);
            
            WeakReferenceMessenger.Default.Register<NativeBackRequestedMessage>(this, (_, _) =>
            {
                // The handler is queued on the main thread, which is where the WebView2 is used.
                MainThread.BeginInvokeOnMainThread(GoBackInWebView);
            });
        }
        
        private void BlazorWebView_BlazorWebViewInitialized(object? sender, Microsoft.AspNetCore.Components.WebView.BlazorWebViewInitializedEventArgs e)
        {
            _webView = e.WebView;
            e.WebView.CoreWebView2.Settings.IsZoomControlEnabled = false;
            e.WebView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
            e.WebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            e.WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
        }

        private void BlazorWebView_UrlLoading(object? sender, Microsoft.AspNetCore.Components.WebView.UrlLoadingEventArgs e)
        {
            // Every link loads inside the web view instead of opening outside the app.
            e.UrlLoadingStrategy = Microsoft.AspNetCore.Components.WebView.UrlLoadingStrategy.OpenInWebView;
        }
        
        private void GoBackInWebView()
        {
            if (_webView?.CoreWebView2 is { CanGoBack: true } && !_webView.Source.AbsoluteUri.StartsWith("https://0.0.0"))
            {
                _webView.CoreWebView2.GoBack();
            }
        }
    }
}
