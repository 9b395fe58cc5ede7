/*
 * Long-backed states 1 to 3, used as the values of CheatClientDto.PlatformUpdates.
 */
namespace Cytavan.Models.Enums;

public enum PatchUpdateStatus : long
{
    Green = 1,
    Yellow = 2,
    Red = 3
}
