/*
 * Sound kinds for game start and stop, and for cheat activation and deactivation.
 */
namespace Cytavan.Client.Data.Enums;

public enum SoundTypes
{
    GameStart,
    GameStop,
    CheatActivation,
    CheatDeactivation,
}
