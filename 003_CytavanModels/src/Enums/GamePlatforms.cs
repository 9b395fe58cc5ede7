/*
 * Long-backed platform ids; 7 is skipped, so Epic is 8 and casting 7 gives an unnamed value.
 */
namespace Cytavan.Models.Enums;

public enum GamePlatforms : long
{
    Steam = 1,
    GOG = 2,
    Origin = 3,
    Uplay = 4,
    Retail = 5,
    MicrosoftStore = 6,
    Epic = 8,
    Amazon = 9,
    UplayPlus = 10,
    BattleNet = 11,
    MinecraftLauncher = 12,
    RockstarLauncher = 13,
    GamePass = 14
}
