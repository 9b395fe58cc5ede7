/*
 * Holds fixed achievement ids, two of them grouped in a legacy list, plus a minimum and a full
 * count for shown user achievements, all as static read-only fields.
 */
namespace Cytavan.Models.Constants;

public class AchievementConstants
{
    public static readonly List<long> LegacyAchievementIds =
    [
        30,
        31
    ];
    
    public static readonly long RateUsOnTrustpilotId = 38;
    public static readonly long FinishClientTourId = 39;
    public static readonly long WinterIsComingId = 40;
    public static readonly long BossFightSurveyId = 41;
    
    public static readonly int UserAchievementShownMinCount = 1;
    public static readonly int UserAchievementShownAllCount = 3;
}
