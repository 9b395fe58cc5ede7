/*
 * Formats a double with exactly five decimals and a dot separator in every culture, so 1.5 becomes
 * "1.50000".
 */
using System.Globalization;

namespace Cytavan.FrontendComponents.Extensions
{
    public static class DoubleExtensions
    {
        public static string ToInvariantString(this double value) => value.ToString("0.00000", CultureInfo.InvariantCulture);
    }
}
