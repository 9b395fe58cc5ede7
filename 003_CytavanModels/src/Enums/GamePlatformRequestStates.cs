/*
 * Byte-backed states from 1 to 4; an unset 0 matches none.
 */
namespace Cytavan.Models.Enums;

public enum GamePlatformRequestStates : byte
{
    Requested = 1,
    InProgress = 2,
    Completed = 3,
    Declined = 4
}
