using System;
using System.Globalization;

namespace Services
{
    public static class UtilService
    {
        private static readonly string[] Suffixes = { "", "K", "M", "B", "T" };

        /// <summary>
        /// A count in short form with at most the given decimals: 999 → "999", 1234 → "1.23K",
        /// 3450000 → "3.45M".
        /// </summary>
        public static string AddrNumber(double value, double decimals)
        {
            int suffix = 0;
            while (Math.Abs(value) >= 1000 && suffix < Suffixes.Length - 1)
            {
                value /= 1000;
                suffix++;
            }
            double rounded = Math.Round(value, (int)decimals, MidpointRounding.AwayFromZero);
            // 999999 rounds up to 1000K: show it as 1M.
            if (Math.Abs(rounded) >= 1000 && suffix < Suffixes.Length - 1)
            {
                rounded = Math.Round(rounded / 1000, (int)decimals, MidpointRounding.AwayFromZero);
                suffix++;
            }
            return rounded.ToString(CultureInfo.InvariantCulture) + Suffixes[suffix];
        }
    }
}
