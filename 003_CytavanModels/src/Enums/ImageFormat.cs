namespace Cytavan.Models.Enums;

/// <summary>Image formats an avatar upload may have.</summary>
public enum ImageFormat
{
    Png,
    Jpeg,
    Jpg
}
