/*
 * Static survey settings: a required 60 seconds in the client, fixed ids for four surveys, and a
 * 30-day minimum account age tied to the NPS survey.
 */
namespace Cytavan.Models.Constants;

public class SurveyConstants
{
    public static readonly int RequiredTimeInClientSeconds = 60;
    public static readonly long UserDropOffSurveyId = 445241926925684736;
    public static readonly long CancellationSurveyId = 450227407790804992;
    public static readonly long NPSSurveyId = 486954708137938944;
    public static readonly long SkinSurveyId = 506065717742014464;
    public static readonly int NPSSurveyMinimumAccountAgeDays = 30;
}
