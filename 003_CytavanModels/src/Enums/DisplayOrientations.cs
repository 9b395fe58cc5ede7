namespace Cytavan.Models.Enums;

/// <summary>
/// Landscape is 0 and therefore the default value.
/// </summary>
public enum DisplayOrientations
{
    Landscape,
    Portrait
}
