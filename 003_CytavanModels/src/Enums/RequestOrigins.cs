/*
 * Origins are numbered 1 to 4, so an unset 0 matches none.
 */
namespace Cytavan.Models.Enums;

public enum RequestOrigins
{
    Website = 1,
    Client = 2,
    MobileApp = 3,
    Admin = 4
}
