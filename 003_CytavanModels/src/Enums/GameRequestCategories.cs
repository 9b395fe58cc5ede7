/*
 * Categories take implicit values from 0 in declaration order, so Action is 0 and War is 33.
 * Inserting a member mid-list would change the number of each later name.
 */
namespace Cytavan.Models.Enums;

public enum GameRequestCategories
{
    Action,
    Adventure,
    CardBattler,
    Casual,
    CityBuilder,
    DungeonCrawler,
    Fighting,
    Flight,
    Horror,
    Idler,
    JRPG,
    Management,
    Music,
    Plattformer,
    Puzzle,
    Racing,
    Roguelike,
    RPG,
    RTS,
    ShootEmUp,
    Shooter,
    Simulation,
    Soulslike,
    Sports,
    Stealth,
    Strategy,
    Survival,
    TowerDefense,
    AutoBattler,
    BoardGame,
    Farming,
    Arcade,
    Space,
    War
}
