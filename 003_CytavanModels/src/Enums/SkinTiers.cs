/*
 * Tiers are numbered 1 to 4, so an unset 0 matches none.
 */
namespace Cytavan.Models.Enums;

public enum SkinTiers
{
    Common = 1,
    Rare = 2,
    Epic = 3,
    Legendary = 4
}
