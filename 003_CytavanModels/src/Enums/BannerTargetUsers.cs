/*
 * In this flag set, Free, Premium and Team are bits 1, 2 and 4 that combine, so Free | Team is 5.
 * All is -1, with every bit set.
 */
namespace Cytavan.Models.Enums;

[Flags]
public enum BannerTargetUsers
{
    None = 0,
    Free = 1,
    Premium = 2,
    Team = 4,
    All = -1,
    FreeUsers = Free,
    PremiumUsers = Premium,
    EliteUsers = Team
}
