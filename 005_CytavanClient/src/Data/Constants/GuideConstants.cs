/*
 * Holds two read-only values: a day count of 14 and one fixed 64-bit id.
 */
namespace Cytavan.Client.Data.Constants;

public static class GuideConstants
{
    public static readonly int  NumberOfDaysAsNew  = 14;
    public static readonly long Anno117Id          = 385405050752864256;
}
