/*
 * Only three distinct values exist, 0 to 2; the other six names alias Available or Requested.
 */
namespace Cytavan.Models.Enums;

public enum GameStatus
{
    Available,
    Requested,
    Retired,
    Live = Available,
    Undecided = Requested,
    Support = Requested,
    Released = Available,
    Active = Available,
    OnRequest = Requested
}
