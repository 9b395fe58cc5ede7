/*
 * Long-backed membership ids from 1 to 4, with 0 unnamed.
 */
namespace Cytavan.Models.Enums;

public enum Memberships : long
{
    ThreeMonthSub = 1,
    TwelveMonthSub = 2,
    TwelveMonth = 3,
    MonthlySub = 4
}
