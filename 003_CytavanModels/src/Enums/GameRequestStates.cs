/*
 * Byte-backed states where Undecided, NotPlayed and Gave alias 1, 2 and 4, and Inactive aliases
 * AdminAbandoned at 6.
 */
namespace Cytavan.Models.Enums;

public enum GameRequestStates : byte
{
    Requested = 1,
    InProgress = 2,
    TeamChoice = 3,
    NotPossible = 4,
    Completed = 5,
    Undecided = Requested,
    NotPlayed = InProgress,
    Gave = NotPossible,
    AdminAbandoned = 6,
    Inactive = AdminAbandoned
}
