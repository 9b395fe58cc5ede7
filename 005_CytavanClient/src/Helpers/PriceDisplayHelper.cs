/*
 * Formats a price stored in minor currency units for display.
 */
namespace Cytavan.Client.Helpers;

public static class PriceDisplayHelper
{
    public static string PriceIntToString(int price, int currencyDecimals)
    {
        if (currencyDecimals == 0)
        {
            return price.ToString();
        }

        // The divider becomes 10 to the power of currencyDecimals: 1999 with 2 decimals gives 100
        // and "19.99".
        int divider = 1;
        currencyDecimals++;
        while (currencyDecimals > 1)
        {
            divider *= 10;
            currencyDecimals--;
        }

        return ((decimal)price / divider).ToString("0.00");
    }
}
