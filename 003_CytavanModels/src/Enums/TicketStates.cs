/*
 * Implicit values start at 0 with All, so an unset value reads as All.
 */
namespace Cytavan.Models.Enums;

public enum TicketStates
{
    All,
    Open,
    Pending,
    Processing,
    Closed
}
