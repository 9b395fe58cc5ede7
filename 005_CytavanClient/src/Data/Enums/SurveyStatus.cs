/*
 * Survey states; Unpublished is an alias with NotFound's value, so the two compare equal.
 */
namespace Cytavan.Client.Data.Enums;

public enum SurveyStatus
{
    Loading,
    Ready,
    Submitting,
    Error,
    Finished,
    Submitted,
    NotFound,
    Unpublished = NotFound
}
