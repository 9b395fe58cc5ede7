/*
 * Formats exceptions for logging and maps server error text back to localization keys.
 * GetExceptionMessage builds a timestamped report of the whole inner-exception chain, and
 * MapExeptionMessageToFieldname scans an exception message for known error names to pick a header
 * and message key.
 */
using Cytavan.Client.Extensions;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Helpers;

public static class ExceptionHelpers
{
    public static string GetExceptionMessage(this Exception exception, string functionName)
    {
        string message = $"Exception thrown in {functionName} at {DateTime.UtcNow} UTC'.\n\n";
        // Braces in messages are doubled so the report can be used as a format or logging template
        // without them being read as placeholders.
        message += $"Exception: {exception.Message.Replace("{", "{{").Replace("}", "}}")}\n";

        // Walks to the innermost exception, adding each inner message; after the loop, Source and
        // StackTrace below come from that innermost exception, not the outer one.
        while (exception.InnerException != null)
        {
            message += $"Inner: {exception.InnerException.Message.Replace("{", "{{").Replace("}", "}}")}\n";
            exception = exception.InnerException;
        }

        message += $"Source (Object): {exception.Source}\n";
        message += $"Stacktrace: {exception.StackTrace}\n\n\n";

        return message;
    }
    
    /// <summary>
    /// Checks are substring matches on names like GameRequestErrors.NotFound, tried in this order,
    /// and the first hit wins; it returns a header key and a message key, or the default pair when
    /// nothing matches.
    /// </summary>
    public static (string, string) MapExeptionMessageToFieldname(string exception)
    {
        if (exception.Contains(GameRequestErrors.NotFound.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.NotFound.GetFullName());
        }
        if (exception.Contains(GameRequestErrors.NotRequestCreator.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.NotRequestCreator.GetFullName());
        }
        if (exception.Contains(AuthorizationErrors.IsBanned.GetFullName()))
        {
            return (ErrorConstants.BannedFromForumErrorHeader, AuthorizationErrors.IsBanned.GetFullName());
        }
        if (exception.Contains(AuthorizationErrors.IsTimeouted.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, AuthorizationErrors.IsTimeouted.GetFullName());
        }
        if (exception.Contains(GameRequestErrors.NotEnoughPoints.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.NotEnoughPoints.GetFullName());
        }
        if (exception.Contains(GameRequestErrors.AlreadyVotedOnRequest.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.AlreadyVotedOnRequest.GetFullName());
        }
        if (exception.Contains(GameRequestErrors.GameAlreadyExists.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.GameAlreadyExists.GetFullName());
        }
        if (exception.Contains(GameRequestErrors.PendingRequestAlreadyExists.GetFullName()))
        {
            return (ErrorConstants.GameRequestErrorsHeader, GameRequestErrors.PendingRequestAlreadyExists.GetFullName());
        }
        return (ErrorConstants.DefaultErrorHeader, ErrorConstants.DefaultError);
    }
}
