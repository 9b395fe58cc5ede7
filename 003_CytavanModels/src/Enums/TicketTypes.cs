/*
 * Ticket kinds are numbered 1 to 4, so 0 has no name.
 */
namespace Cytavan.Models.Enums;

public enum TicketTypes
{
    Game = 1,
    Payment = 2,
    Website = 3,
    Client = 4
}
