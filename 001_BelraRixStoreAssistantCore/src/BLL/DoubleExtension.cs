using System;
using System.Globalization;

namespace BelraRix.StoreAssistant.Core.BLL
{
    /// <summary>
    /// Rounding and printing of amounts.
    /// </summary>
    public static class DoubleExtension
    {
        /// <summary>
        /// Rounds to two decimal places, as amounts are kept.
        /// </summary>
        public static double Round(this double value)
        {
            return Math.Round(value, 2);
        }

        /// <summary>
        /// The value with the given number of decimal places, for example 2 gives 12.50.
        /// </summary>
        public static string ToString(this double value, int decimals)
        {
            return value.ToString("F" + decimals, CultureInfo.CurrentCulture);
        }
    }
}
