/*
 * Static read-only string keys for a default error and three error headers; the keys differ in
 * naming style, so each one has to be copied exactly as written.
 */
namespace Cytavan.Models.Constants;

public class ErrorConstants
{
    public static readonly string DefaultError = "Error.Default";
    public static readonly string DefaultErrorHeader = "error_default_header";
    public static readonly string GameRequestErrorsHeader = "GameRequestErrorsHeader";
    public static readonly string BannedFromForumErrorHeader = "BannedFromForumErrorOverlay_title";
}
