/*
 * Starts the app with the dark theme forced and opens one window titled CYTAVAN that holds the
 * main page, with its minimum size taken from local settings.
 */
using System.CodeDom.Compiler;
using Cytavan.Client.Data.Objects;

namespace Cytavan.Client
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            UserAppTheme = AppTheme.Dark;
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new MainPage())
            {
                Title = "CYTAVAN",
                MinimumWidth = LocalAppSettings.MinWindowWidth,
                MinimumHeight = LocalAppSettings.MinWindowHeight
            };
        }
    }
}
