/*
 * This is the type of CheatPointerDto.Type. Its numbers are sparse (2, 3, 4, 5, 7), so 0, 1 and 6
 * have no name.
 */
namespace Cytavan.Models.Enums;

public enum PointerType
{
    Pointerscript = 2,
    Increase = 3,
    Decrease = 4,
    Set = 5,
    Stateful = 7
}
