namespace Cytavan.FrontendComponents.Localization;

/// <summary>
/// Marker type that names the shared resource set for IStringLocalizer&lt;CytavanResources&gt;.
/// </summary>
public class CytavanResources
{
}
