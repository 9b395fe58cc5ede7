/*
 * Settings for platform requests: a 60-minute limit for vote refunds, and a default list of four
 * GamePlatforms values.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Models.Constants;

public sealed class GamePlatformRequestConstants
{
    public static readonly int MaximumVoteRefundMinutes = 60;
    
    public static readonly List<GamePlatforms> DefaultRequestPlatforms =
    [
        GamePlatforms.Steam,
        GamePlatforms.GOG,
        GamePlatforms.MicrosoftStore,
        GamePlatforms.Epic
    ];
}
