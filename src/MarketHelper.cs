/*
 * Maps a ticker string to a market classification. GetMarketEnumFromTicker first asks
 * YellowKeyHelper to read the market from the ticker itself. If that yields None, it strips any
 * trailing security id type, queries the market sector set provider resolved from Container, and
 * reads the market from the key of a single match. Every other outcome falls back to Equity, and
 * GetMarketFromTicker then converts the enum into the matching Market value. Container must be
 * injected before a lookup can reach the set provider.
 */
using System;
using System.Linq;
using Talrotro.Api.FieldsProxy;
using Talrotro.FunctionBuilder.Common.Data;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.Helpers;
using Talrotro.FunctionBuilder.Metadata.Data;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// Helper methods for interacting with a market
    /// </summary>
    public class MarketHelper
    {
        /// <summary>
        /// Suffixes are tested in array order, and the first one that matches is the one stripped.
        /// </summary>
        private static string[] SECURITY_ID_TYPES =
            {"FIGI", "BBGID", "BUID", "CINS", "COMMON", "CUSIP", "ISIN", "SEDOL1", "SEDOL2", "SICOVAM", "SVM", "VALOREN", "WPK"};

        /// <summary>
        /// Gets or sets the Unity container
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets MarketEnum from a ticker string
        /// </summary>
        /// <param name="securityString"></param>
        /// <returns></returns>
        public Market GetMarketFromTicker(string securityString)
        {
            // Both None and any value not listed here map to Equity.
            switch (GetMarketEnumFromTicker(securityString))
            {
                case MarketEnum.Comdty:
                    return Market.Comdty;
                case MarketEnum.Equity:
                    return Market.Equity;
                case MarketEnum.Muni:
                    return Market.Muni;
                case MarketEnum.Pfd:
                    return Market.Pfd;
                case MarketEnum.Other:
                    return Market.Other;
                case MarketEnum.MMkt:
                    return Market.MMkt;
                case MarketEnum.Govt:
                    return Market.Govt;
                case MarketEnum.Corp:
                    return Market.Corp;
                case MarketEnum.Index:
                    return Market.Index;
                case MarketEnum.Curmkt:
                    return Market.Curmkt;
                case MarketEnum.Mtge:
                    return Market.Mtge;
                case MarketEnum.None:
                default:
                    return Market.Equity;
            }
        }

        /// <summary>
        /// Gets Market enum from a ticker string
        /// </summary>
        /// <param name="securityString"></param>
        /// <returns></returns>
        public MarketEnum GetMarketEnumFromTicker(string securityString)
        {
            // Passing None as the fallback lets a miss be told apart from a real market, so that
            // the security lookup can run.
            var result = YellowKeyHelper.GetMarketFromTicker(securityString, MarketEnum.None);
            if (result != MarketEnum.None)
            {
                return result;
            }

            return GetMarketEnumBySecurityLookup(securityString);
        }

        private MarketEnum GetMarketEnumBySecurityLookup(string securityString)
        {
            if (!string.IsNullOrWhiteSpace(securityString))
            {
                securityString = securityString.Trim();
                // The suffix test ignores case and needs no separator, so "US0378331005 isin"
                // matches ISIN and becomes "US0378331005" after stripping and trimming.
                var securityIdType = SECURITY_ID_TYPES.FirstOrDefault(sidt => securityString.EndsWith(sidt, StringComparison.InvariantCultureIgnoreCase));
                if (securityIdType is not null)
                {
                    securityString = securityString.Substring(0, securityString.Length - securityIdType.Length).Trim();
                    if (securityIdType.StartsWith("SEDOL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // IndexOf(')') finds the first closing paren, so only the first
                        // parenthesized part is removed.
                        var indexOfFirstParen = securityString.IndexOf('(');
                        var indexOfLastParen = securityString.IndexOf(')');
                        if ((indexOfFirstParen >= 0) && (indexOfLastParen > indexOfFirstParen))
                        {
                            // For "0263494 (GB)", the parens are at 8 and 11 and the length is 12,
                            // so nothing follows the ')' and the result is "0263494 " with its
                            // space kept.
                            securityString = securityString.Substring(0, indexOfFirstParen) + (indexOfLastParen < securityString.Length - 1 ? securityString.Substring(indexOfLastParen + 1) : string.Empty);
                        }
                    }
                }

                // The provider is resolved by name, which yields the registration under the market
                // sector service key.
                var standardSetProviderService = Container.Resolve<IStandardSetProviderAsyncService>(SetProviderServices.MarketSectorService.ToString());
                if (standardSetProviderService is not null)
                {
                    // Calling End straight after Begin makes this lookup synchronous, and ToList
                    // materializes the results.
                    var securityLookupArResultVals = standardSetProviderService.EndGetValuesOfSet(standardSetProviderService.BeginGetValuesOfSet(new FunctionData { CurrentParameterValue = securityString }, null)).ToList();
                    // Zero or several matches are treated as ambiguous and fall through to Equity.
                    if (securityLookupArResultVals.Count == 1)
                    {
                        // The key of the single match is parsed as a yellow key, with Equity as
                        // its default.
                        var result = YellowKeyHelper.GetMarketFromTicker(securityLookupArResultVals.First().Key, MarketEnum.Equity);
                        if (result != MarketEnum.None)
                        {
                            return result;
                        }
                        else
                        {
                            return MarketEnum.Equity;
                        }
                    }
                }
            }
            return MarketEnum.Equity;
        }
    }
}
