/*
 * Byte-backed type of CheatPointerDto.DataType, numbered 1 to 8, so 0 is unnamed.
 */
namespace Cytavan.Models.Enums;

public enum PointerDataType : byte
{
    Byte = 1,
    Word = 2,
    DWord = 3,
    QWord = 4,
    Float = 5,
    Double = 6,
    Aob = 7,
    Binary = 8
}
