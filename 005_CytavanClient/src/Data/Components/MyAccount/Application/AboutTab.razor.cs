/*
 * Shows the app's product version and opens a privacy PDF. The version is read once at
 * initialization for rendering, and a privacy click first tracks a Matomo event, then opens the
 * PDF for the current UI culture from wwwroot, falling back to English.
 */
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace Cytavan.Client.Data.Components.MyAccount.Application;

/// <summary>
///     Component for displaying the about tab content.
/// </summary>
public partial class AboutTab
{
    [Inject]
    private IStringLocalizer<BillingInfoTab> _localizer { get; init; } = null!;

    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = null!;

    private string _versionString = null!;

    /// <inheritdoc />
    protected override Task OnInitializedAsync()
    {
        var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        _versionString = $"{info.ProductMajorPart}.{info.ProductMinorPart}.{info.ProductBuildPart}";

        return base.OnInitializedAsync();
    }

    private async Task PrivacyClick()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime,
            MatomoEventConstants.EventCategoryGeneral,
            MatomoEventConstants.EventActionClickPrivacyLink);

        // A culture name such as "de-DE" gives wwwroot\privacy\de-DE.pdf under the current
        // directory.
        var location = Path.Combine(Directory.GetCurrentDirectory(),
            "wwwroot\\privacy\\" + CultureInfo.CurrentUICulture.Name + ".pdf");
        if (!File.Exists(location))
            location = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\en.pdf");
        // If the English file is also missing, nothing opens and no error is shown.
        if (File.Exists(location))
            await Launcher.OpenAsync("file://" + location);
    }
}
