/*
 * Builds a short list of commonly used bulk-field choices for a security, chosen by the security's
 * market. When a security string is given, YellowKeyHelper supplies the market; otherwise the
 * market is Equity. A switch then fills the list with fixed entries: two for most markets and one
 * for Muni. Only the first entry carries the "COMMONLY USED FIELDS" header, so a consumer shows a
 * single heading above the group. A market with no case yields an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.Helpers;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public class BDSFunctionFieldsService
    {
        /// <summary>
        /// Each call builds a new list, so nothing is kept between calls.
        /// </summary>
        public IEnumerable<KeyDescriptionTuple> GetValuesOfSet(string securityString)
        {
            List<KeyDescriptionTuple> fieldInfoList = new List<KeyDescriptionTuple>();
            // Obtain the Market
            MarketEnum market = !string.IsNullOrEmpty(securityString) ? YellowKeyHelper.GetMarketFromTicker(securityString, MarketEnum.Equity) : MarketEnum.Equity;
            // A market value without a case falls through the switch and leaves the list empty. In
            // that case the caller gets no entries and no header.
            switch (market)
            {
                case MarketEnum.Curncy:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="FUT_DELIVERABLE_BONDS",Description="Deliverable Bonds",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="FUT_CHAIN",Description="Futures Chain"}});
                    break;
                case MarketEnum.Comdty:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="FWD_CURVE",Description="Forward Curve",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="FUT_CHAIN",Description="Futures Chain"}});
                    break;
                case MarketEnum.Equity:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="TALROTRO_PEERS",Description="Talrotro Peers",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="PCT_GEO_OWNERSHIP",Description="Geographic Ownership"}
                    });
                    break;
                case MarketEnum.Index:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="INDX_MEMBERS",Description="Index Members",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="INDX_MWEIGHT",Description="Index Member Weights"}});
                    break;
                case MarketEnum.Corp:
                    fieldInfoList.AddRange(new []{
                        new KeyDescriptionTuple{Key="EXTENDED_CASH_FLOW",Description="Extended Cashflows",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="MTG_HIST_FACT",Description="Mtge Historical Factors"}});
                    break;
                // Govt and Mtge produce identical entries: the cash-flow schedule field and the
                // partial-durations field, with the header on the first.
                case MarketEnum.Govt:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="DES_CASH_FLOW",Description="Cash Flow Schedule",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="PARTIAL_DURATIONS_AS_OF",Description="Partial Durations - As Of"}});
                    break;
                case MarketEnum.Mtge:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="DES_CASH_FLOW",Description="Cash Flow Schedule",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="PARTIAL_DURATIONS_AS_OF",Description="Partial Durations - As Of"}});
                    break;
                // Muni is the only case with a single entry, and that entry also carries the
                // header.
                case MarketEnum.Muni:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="LEI_REGISTRATION_ADDRESS",Description="LEI Registration Address",Header = "COMMONLY USED FIELDS"}
                    });
                    break;
                case MarketEnum.Pfd:
                    fieldInfoList.AddRange(new[]{
                        new KeyDescriptionTuple{Key="TOP_20_HOLDERS_PUBLIC_FILINGS",Description="Top 20 Holders from Public Filings",Header = "COMMONLY USED FIELDS"},
                        new KeyDescriptionTuple{Key="DEFAULT_HISTORY",Description="Default History"}
                    });
                    break;
            }
            // AsEnumerable only changes the static type. The object returned is still the list
            // built above.
            return fieldInfoList.AsEnumerable();
        }
    }
}
