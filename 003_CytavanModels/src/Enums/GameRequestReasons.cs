/*
 * Byte-backed reasons numbered 1 through 13, so an unset 0 has no name.
 */
namespace Cytavan.Models.Enums;

public enum GameRequestReasons : byte
{
    Multiplayer = 1,
    ServerSideValues = 2,
    AntiCheat = 3,
    DynamicValues = 4,
    TrainerNotPossible = 5,
    VR = 6,
    GoDot = 7,
    Java = 8,
    JavaScript = 9,
    Lua = 10,
    GameNotAvailable = 11,
    NothingToCheat = 12,
    EnglishLanguageNotSupported = 13
}
