/*
 * Numbered from 1, so an unset value of 0 matches no named status.
 */
namespace Cytavan.Models.Enums;

public enum CheatStatus
{
    Inactive = 1,
    Hidden = 2,
    Free = 3,
    Premium = 4,
    Team = 5
}
