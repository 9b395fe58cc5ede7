using System.Text.RegularExpressions;

using Cytavan.Client.Services;

namespace Cytavan.Client;

public static partial class MauiProgram
{
    private static readonly Regex _argsRegex = ArgsRegex();
    private static nint _redirectEventHandle = IntPtr.Zero;
    /// <summary>
    /// Volatile so that a read on another thread sees the write without a lock.
    /// </summary>
    private static volatile bool _quitWithoutClosePromptRequested;

    /// <summary>
    /// Runs before any other member of this class is used, so the switch is in place before
    /// anything here can create a web view.
    /// </summary>
    static MauiProgram()
    {
        AppContext.SetSwitch("BlazorWebView.AppHostAddressAlways0000", true);
    }

#if WINDOWS
    private static void AppInstance_Activated(object sender, Microsoft.Windows.AppLifecycle.AppActivationArguments activationArgs)
    {
        // Handle activation in the existing CYTAVAN instance.
        // get the first argument as URI
        if (activationArgs.Data is not Windows.ApplicationModel.Activation.ILaunchActivatedEventArgs eventArgs)
        {
            return;
        }

        MatchCollection argMatches = _argsRegex.Matches(eventArgs.Arguments.Trim());
        if (argMatches.Count < 2 || !argMatches[1].Success)
        {
            return;
        }

        string argString = argMatches[1].Groups[1].Value.Trim([' ', '"']);
        if (string.IsNullOrWhiteSpace(argString))
        {
            return;
        }

        // try to parse as Uri
        if (!Uri.TryCreate(argString, UriKind.RelativeOrAbsolute, out Uri? uri))
        {
            return;
        }

        MauiNavigatorService.SetUrl(uri.PathAndQuery);
    }
#endif

    internal static void RequestQuitWithoutClosePrompt()
    {
        _quitWithoutClosePromptRequested = true;
    }

    [GeneratedRegex("(?:^| )(\"(?:[^\"])*\"|[^ ]*)", RegexOptions.Compiled)]
    private static partial Regex ArgsRegex();
}
