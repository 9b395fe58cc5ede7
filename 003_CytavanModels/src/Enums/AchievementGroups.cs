/*
 * Numbers the groups from 1, so an unset 0 matches no member.
 */
namespace Cytavan.Models.Enums;

public enum AchievementGroups
{
    CreateForumPosts = 1,
    PremiumMembershipTime = 2,
    ChangeHotkeys = 3,
    Silver = 4,
    Gold = 5
}
