using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Enumerations;

namespace Talrotro.FunctionBuilder.Common.Helpers
{
    /// <summary>
    /// Reads the yellow key, the market word that ends a ticker such as "IBM US Equity".
    /// </summary>
    public static class YellowKeyHelper
    {
        private static readonly Dictionary<string, MarketEnum> YellowKeys = new Dictionary<string, MarketEnum>
        {
            {"Equity", MarketEnum.Equity},
            {"Curncy", MarketEnum.Curncy},
            {"Comdty", MarketEnum.Comdty},
            {"Index", MarketEnum.Index},
            {"Corp", MarketEnum.Corp},
            {"Govt", MarketEnum.Govt},
            {"Mtge", MarketEnum.Mtge},
            {"Muni", MarketEnum.Muni},
            {"Pfd", MarketEnum.Pfd},
            {"M-Mkt", MarketEnum.MMkt}
        };

        /// <summary>
        /// The market of the ticker's yellow key, or defaultMarket when it has none.
        /// </summary>
        public static MarketEnum GetMarketFromTicker(string ticker, MarketEnum defaultMarket)
        {
            var yellowKey = GetYkStringFromTicker(ticker);
            return yellowKey.Length > 0 ? YellowKeys[yellowKey] : defaultMarket;
        }

        /// <summary>
        /// The ticker's yellow key in its canonical form ("equity" gives "Equity"); empty when there is none.
        /// </summary>
        public static string GetYkStringFromTicker(string ticker)
        {
            if (string.IsNullOrWhiteSpace(ticker))
                return string.Empty;
            var lastWord = ticker.Trim().Split(' ').Last();
            return YellowKeys.Keys.FirstOrDefault(yk => yk.Equals(lastWord, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
        }
    }
}
