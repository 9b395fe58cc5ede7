/*
 * Errors are numbered implicitly from 0, so GameAlreadyRequested is also the default value and
 * PendingRequestAlreadyExists is 13.
 */
namespace Cytavan.Models.Enums;

public enum GameRequestErrors
{
    GameAlreadyRequested,
    GameAlreadyIncluded,
    FreeUserCannotRequestGames,
    MissingLink,
    NotFound,
    NotRequestCreator,
    NotEnoughPoints,
    AlreadyVotedOnRequest,
    ThreadMinRequiredCategory,
    ThreadMaxCategoriesExceeded,
    PostNotFound,
    AccessDenied,
    GameAlreadyExists,
    PendingRequestAlreadyExists
}
