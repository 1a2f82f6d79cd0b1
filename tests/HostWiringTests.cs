/*
 * Tests each named set provider of the wiring through Ask. Ask builds a new container, puts SPX
 * Index in cell A1 and SL5Q3640 in cell B2 of its worksheet, makes the function data and calls the
 * provider through HostWiring.GetValuesOfSet. Keys joins the returned keys with commas, so one
 * assertion compares a whole ordered list. Both helpers are internal static so that
 * FieldsServerTests can import them. Since every Ask call gets a fresh container, nothing cached
 * by one call is seen by another, and the UD test builds its own container to check caching.
 */
using System.Collections.Generic;
using System.Linq;
using EditorHost;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.FieldsService;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;
using Xunit;

namespace FieldsService.Tests
{
    /// <summary>
    /// The set providers as the host's wiring joins them, called the way the host calls them.
    /// </summary>
    public class HostWiringTests
    {
        internal static List<KeyDescriptionTuple> Ask(string service, string function, string typed, params string[] parameters)
        {
            var container = HostWiring.CreateContainer();
            container.Resolve<Worksheet>().Cells["A1"] = "SPX Index";
            container.Resolve<Worksheet>().Cells["B2"] = "SL5Q3640";
            // Each parameter is a NAME=VALUE[,VALUE...] string. A name that matches a
            // ParameterSemanticsEnum member carries that semantics, and typed becomes
            // CurrentParameterValue.
            var functionData = HostWiring.CreateFunctionData(function, parameters, typed);
            return HostWiring.GetValuesOfSet(container.Resolve<IStandardSetProviderAsyncService>(service), functionData).ToList();
        }

        internal static string Keys(IEnumerable<KeyDescriptionTuple> tuples) => string.Join(",", tuples.Select(t => t.Key));

        /// <summary>
        /// With typed l, keys that begin with L (LOW, LAST_PRICE) come before keys that only
        /// contain it (VOLUME, VALUE). With nothing typed, the whole list is expected.
        /// </summary>
        [Theory]
        [InlineData("LOW,LAST_PRICE,VOLUME,VALUE", null, "l", "Security=IBM US Equity", "BarType=TRADE")]
        [InlineData("ASK,ASK_YIELD,AT_TRADE,BEST_ASK,BEST_BID,BID,BID_YIELD,MID,SETTLE,TRADE", "INTRADAY TICK FIELDS", null, "IntrRw=true")]
        [InlineData("PORTFOLIO_MPOSITION,PORTFOLIO_DATA,PORTFOLIO_MWEIGHT,PORTFOLIO_MEMBERS", "COMMONLY USED FIELDS", null, "Security=MYPORT Client", "BarType=TRADE")]
        public void FixedFieldListsAreFilteredLocallyKeyStartFirst(string expectedKeys, string expectedHeader, string typed, params string[] parameters)
        {
            var fields = Ask("FieldsLookupService", "BDH", typed, parameters);

            Assert.Equal(expectedKeys, Keys(fields));
            // Only the first entry may carry a header. In the first row even that one is null.
            Assert.Equal(expectedHeader, fields[0].Header);
            Assert.All(fields.Skip(1), f => Assert.Null(f.Header));
        }

        /// <summary>
        /// The EMRS_Enabled flag, read from the text after the colon, cuts the same security's
        /// defaults down to two fields.
        /// </summary>
        [Theory]
        [InlineData("BDP", "PX_LAST,CUR_MKT_CAP,NAME,EQY_DVD_YLD_IND")]
        [InlineData("BDP:EMRS_Enabled", "PX_LAST,CUR_MKT_CAP")]
        public void DefaultFieldsComeFromTheCacheFileOfTheMarket(string function, string expectedKeys)
        {
            var fields = Ask("FieldsLookupService", function, null, "Security=IBM US Equity");

            Assert.Equal(expectedKeys, Keys(fields));
            Assert.Equal("COMMONLY USED FIELDS", fields[0].Header);
        }

        [Theory]
        [InlineData("BDS", "A1", "INDX_MEMBERS,INDX_MWEIGHT")]
        [InlineData("BDP", "US4592001014 ISIN", "PX_LAST,CUR_MKT_CAP,NAME,EQY_DVD_YLD_IND")]
        [InlineData("BDP", "91282CJJ1 CUSIP", "PX_LAST,YLD_YTM_MID,MATURITY,CPN")]
        [InlineData("BDP", "BMTWQF4 (US) SEDOL1", "PX_LAST,YLD_YTM_MID,MATURITY,CPN")]
        [InlineData("BDP", "012345678 COMMON", "PX_LAST,CUR_MKT_CAP,NAME,EQY_DVD_YLD_IND")]
        [InlineData("BDP", "64966QAA8", "")]
        public void SecuritiesAreResolvedAndPlacedInTheirMarket(string function, string security, string expectedKeys)
        {
            Assert.Equal(expectedKeys, Keys(Ask("FieldsLookupService", function, null, "Security=" + security)));
        }

        /// <summary>
        /// Typed px matches exactly the three px keys of the BqlFieldsService list. With nothing
        /// typed, the defaults come back under a header, and they include name, which that list
        /// does not have.
        /// </summary>
        [Theory]
        [InlineData("px", "px_last,px_volume,px_high", null)]
        [InlineData(null, "px_last,name,cur_mkt_cap,sales_rev_turn", "COMMONLY USED FIELDS")]
        public void BqlFieldsAreSearchedOrTheDefaults(string typed, string expectedKeys, string expectedHeader)
        {
            var fields = Ask("BqlFieldsLookupService", "BQL", typed);

            Assert.Equal(expectedKeys, Keys(fields));
            Assert.Equal(expectedHeader, fields[0].Header);
        }

        [Fact]
        public void BqlParametersOfEachFieldAreListedOnce()
        {
            // The description of dates names both fields, yet each key is expected once, in the
            // order of the BqlParameters list.
            Assert.Equal("dates,fill,currency,per", Keys(Ask("BqlFieldOverridesLookupService", "BQL", null, "Field=px_last,px_volume")));
        }

        /// <summary>
        /// Typed chain is in all five keys. Subtype=Options drops the futures entries, and
        /// CHAIN_TICKERS stays because it has no chain type.
        /// </summary>
        [Theory]
        [InlineData(null, "FUT_CHAIN,FUT_CHAIN_LAST_TRADE_DATES,OPT_CHAIN,OPT_CHAIN_STRIKES,CHAIN_TICKERS")]
        [InlineData("Subtype=Options", "OPT_CHAIN,OPT_CHAIN_STRIKES,CHAIN_TICKERS")]
        public void BChainFieldsAreFilteredByTheChainType(string subtype, string expectedKeys)
        {
            var parameters = subtype == null ? new string[0] : new[] {subtype};
            Assert.Equal(expectedKeys, Keys(Ask("BChainFieldsLookupService", "BCHAIN", "chain", parameters)));
        }

        [Fact]
        public void SwpmFieldsAreAllThenTheParametersOfTheResolvedObject()
        {
            Assert.Equal("ALL,NPV,VEGA", Keys(Ask("SWPMFieldsLookupService", "SWPM", null, "ObjectID=B2")));
        }

        [Fact]
        public void UdFieldsAreFilteredAndThenAnsweredFromTheCache()
        {
            var container = HostWiring.CreateContainer();
            var service = container.Resolve<IStandardSetProviderAsyncService>("UdFieldsLookupService");
            // The filter keeps every field and counts its calls. RegisterSingleton makes the
            // instance given this filter the one the container hands out from then on.
            var searchedFields = 0;
            ((FieldsLookupAsyncService)container.Resolve<IStandardSetProviderAsyncService>("FieldsLookupService")).FieldsFilter = f => ++searchedFields > 0;

            var first = HostWiring.GetValuesOfSet(service, HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity"}, "rev"));
            var second = service.BeginGetValuesOfSet(HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity"}, "debt"));

            Assert.Equal("UD_001", Keys(first));
            // Both requests together make two filter calls. The second request returns an
            // immediate GenericAsyncResult, which GetValuesOfSet treats as already complete.
            Assert.Equal(2, searchedFields);
            Assert.Equal("UD_002", Keys(Assert.IsType<GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>>(second).Result));
        }
    }
}
