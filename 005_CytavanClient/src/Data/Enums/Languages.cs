/*
 * Language identifiers backed by long and numbered from 1, so a default value of zero matches no
 * member.
 */
namespace Cytavan.Client.Data.Enums;

public enum Languages : long
{
    English = 1,
    German = 2,
    Romanian = 3,
    Polish = 4,
    French = 5,
    Spanish = 6,
    Portuguese = 7,
    Slovak = 8,
    Turkish = 9,
    Japanese = 10,
    Korean = 11,
    ChineseSimplified = 12,
    Czech = 13,
}
