/*
 * Byte-backed reasons numbered 1 to 5, so 0 is unnamed.
 */
namespace Cytavan.Models.Enums;

public enum GamePlatformRequestDeclineReasons : byte
{
    UnsupportedPlatform = 1,
    AntiCheat = 2,
    TechnicalRestrictions = 3,
    CodeDifference = 4,
    Other = 5
}
