namespace Cytavan.Models.Enums;

/// <summary>
/// Horizontal is 0 and therefore the default value.
/// </summary>
public enum DisplayOrientations
{
    Horizontal,
    Vertical
}
