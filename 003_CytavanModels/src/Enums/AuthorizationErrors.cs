/*
 * Values are implicit from 0, and IsBanned aliases BannedFromForum, so both are 0.
 */
namespace Cytavan.Models.Enums;

public enum AuthorizationErrors
{
    BannedFromForum,
    BannedFromPostGameRequest,
    IsBanned = BannedFromForum,
    IsTimeouted,
    NotAuthorized,
    AccessDenied
}
