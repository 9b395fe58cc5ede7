/*
 * Builds the About settings tab's version text once at initialization, reading the product version
 * stamped on the running assembly's file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

using Cytavan.Client.Data.Components.Base;

using System.Reflection;

using System.Diagnostics;
using System.Threading.Tasks;

namespace Cytavan.Client.Data.Components.Settings.Application;

public partial class AboutTab : SettingsTabComponent
{
    [Inject]
    private IStringLocalizer<AboutTab> _localizer { get; init; } = null!;
    
    /// <summary>
    /// Assigned in OnInitializedAsync, so it is null before initialization runs.
    /// </summary>
    private string _versionString = null!;

    protected override Task OnInitializedAsync()
    {
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        _versionString = versionInfo.ProductMajorPart + "." + versionInfo.ProductMinorPart + "." + versionInfo.ProductBuildPart;
        // Lets the base tab component run its own initialization.
        return base.OnInitializedAsync();
    }
}
