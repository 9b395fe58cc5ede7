/*
 * Selectable sound packages, numbered implicitly in declaration order, so inserting a member
 * shifts every later value.
 */
namespace Cytavan.Client.Data.Enums;

public enum SoundPackages
{
    /// <summary>
    /// None is zero and Default is 1, so an unset value means None.
    /// </summary>
    None,
    Default,
    HipHopGamer,
    MegaTrainerClassic,
    HappyHoliday21,
    SpookySounds,
    Polaris24OmNom,
    Polaris24Maggy,
    Polaris24Ray,
    Polaris24SirOlivia,
    Polaris24Ultrabot,
    Holiday2024,
    GoldenDragon,
    WakeUpSamurai,
    LetsScream,
    CrimsonDesert,
    LunarBase,
    LunarBaseGuy,
    HighSeas,
    Luminescent,
    GoldenLight,
    Tides,
    Tranquil
}
