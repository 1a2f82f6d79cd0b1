/*
 * Tests the fields services by resolving them from the wiring's container, making function data
 * with HostWiring.CreateFunctionData and calling them as the host does. Ask and Keys come from
 * HostWiringTests through the static using. xUnit creates a new class instance for each test, so
 * each test gets its own _container. Singletons such as the override cache and a FieldsFilter set
 * in one test therefore never reach another.
 */
using System;
using System.Linq;
using EditorHost;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.FieldsService;
using Talrotro.FunctionBuilder.Metadata.Data;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;
using Xunit;
using static FieldsService.Tests.HostWiringTests;

namespace FieldsService.Tests
{
    /// <summary>
    /// The services that reach the fields server, through the wiring and the server's stand-in.
    /// </summary>
    public class FieldsServerTests
    {
        private readonly IUnityContainer _container = HostWiring.CreateContainer();

        [Fact]
        public void TypedTextSearchesTheFieldsOfTheSecuritysMarket()
        {
            var fields = Ask("FieldsLookupService", "BDP", "px_", "Security=IBM US Equity");

            // Typed px_ gives these four mnemonics in this order. PX_LAST comes first but is not
            // an exact match, because px_ is only the start of it.
            Assert.Equal("PX_LAST,PX_OPEN,PX_VOLUME,PX_TO_BOOK_RATIO", Keys(fields));
            Assert.Equal(new object[] {"Last Price", FieldDataTypeEnum.Cyclic, KeyDescriptionActionEnum.DisplaySelectInsert, false},
                new object[] {fields[0].Description, fields[0].FieldDataType, fields[0].Action, fields[0].IsExactMatch});
            // The data sources are compared as an ordered array, so their order is part of the
            // expected result.
            Assert.Equal(new[] {BbApiDataSource.Realtime, BbApiDataSource.Reference, BbApiDataSource.Historical, BbApiDataSource.Intraday}, fields[0].DataSources.ToArray());
            // The fourth entry, PX_TO_BOOK_RATIO, has a different data type from the first, which
            // is Cyclic.
            Assert.Equal(FieldDataTypeEnum.Bdp, fields[3].FieldDataType);
        }

        /// <summary>
        /// CreateFunctionData reads the text after the colon with Enum.Parse, so
        /// HistoricalFunction,ReferenceFunction gives both flags combined. Rows that differ only in
        /// flags show the flags changing which fields are kept: the two my_ rows, and the three px
        /// rows for IBM.
        /// </summary>
        [Theory]
        [InlineData("BDP", "px", "T 4 1/2 11/15/33 Govt", "PX_LAST,PX_OPEN,PX_VOLUME,YAS_BOND_PX")]
        [InlineData("BDH:HistoricalFunction", "px", "IBM US Equity", "PX_LAST,PX_OPEN,PX_VOLUME,PX_OFFICIAL_CLOSE,PX_TO_BOOK_RATIO")]
        [InlineData("BDP:ReferenceFunction", "px", "IBM US Equity", "PX_LAST,PX_TO_BOOK_RATIO")]
        [InlineData("BDP:HistoricalFunction,ReferenceFunction", "px_t", "IBM US Equity", "PX_TO_BOOK_RATIO")]
        [InlineData("BDP", "volume", "IBM US Equity", "VOLUME_AVG_30D,PX_VOLUME")]
        [InlineData("BDP", "eqy", "IBM US Equity", "EQY_FUND_CRNCY,EQY_SH_OUT")]
        [InlineData("BDP", "my_", "IBM US Equity", "")]
        [InlineData("BDP:ReferenceFunction", "my_", "IBM US Equity", "MY_PRICE_FIELDS")]
        public void SearchKeepsTheMarketAndContentOfTheFunctionBestFirst(string function, string typed, string security, string expectedKeys)
        {
            Assert.Equal(expectedKeys, Keys(Ask("FieldsLookupService", function, typed, "Security=" + security)));
        }

        [Fact]
        public void MarketDataOverrideParameterSearchesHistoricalContent()
        {
            var service = _container.Resolve<IStandardSetProviderAsyncService>("FieldsLookupService");
            var functionData = HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity"}, "px_o");
            // CreateFunctionData sets no current parameter, so it is set here afterwards. With
            // this parameter, px_o gives PX_OFFICIAL_CLOSE, which the theory above returns for IBM
            // only under BDH with HistoricalFunction.
            functionData.CurrentParameter = new ParameterMetadata {Id = "market_data_override", FbParameterType = FbParameterTypeEnum.StandardSetAndRealtime};

            Assert.Equal("PX_OPEN,PX_OFFICIAL_CLOSE", Keys(HostWiring.GetValuesOfSet(service, functionData)));
        }

        [Fact]
        public void FieldsFilterRemovesTheFieldsItRejects()
        {
            // The cast to the concrete service is what gives access to FieldsFilter.
            var service = (FieldsLookupAsyncService)_container.Resolve<IStandardSetProviderAsyncService>("FieldsLookupService");
            // Keeping only fields with a Realtime source drops PX_TO_BOOK_RATIO, the fourth field
            // in the first test's px_ list.
            service.FieldsFilter = kdt => kdt.DataSources.Contains(BbApiDataSource.Realtime);

            var fields = HostWiring.GetValuesOfSet(service, HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity"}, "px_LAST"));

            // Typed px_LAST in mixed case still gives just the one field, and that field is
            // flagged as an exact match.
            Assert.True(Assert.Single(fields).IsExactMatch);
            Assert.Equal("PX_LAST,PX_OPEN,PX_VOLUME", Keys(HostWiring.GetValuesOfSet(service, HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity"}, "px"))));
        }

        [Fact]
        public void UserDefinedFieldsAreKeyedByTheirUdNumber()
        {
            var fields = Ask("FieldsLookupService", "BDP", "UD-", "Security=IBM US Equity");

            Assert.Equal("UD_001,UD_002", Keys(fields));
            // The display name keeps the underscore key, while the description carries the UD-
            // prefix that was searched for.
            Assert.Equal(new[] {"UD_001", "UD-ADJ_REVENUE", "(UD_001)U1234567"}, new[] {fields[0].DisplayName, fields[0].Description, fields[0].ExtendedDescription});
        }

        /// <summary>
        /// The Govt row of the earlier theory has no PX_TO_BOOK_RATIO among its px fields, and here
        /// px_to for that security gives null.
        /// </summary>
        [Theory]
        [InlineData("px_last", "IBM US Equity", "PX_LAST")]
        [InlineData("volume", "IBM US Equity", "VOLUME_AVG_30D")]
        [InlineData("px_to", "IBM US Equity", "PX_TO_BOOK_RATIO")]
        [InlineData("px_to", "T 4 1/2 11/15/33 Govt", null)]
        [InlineData("nothing like it", "IBM US Equity", null)]
        public void BestMatchFieldIsTheMnemonicOfTheFirstResult(string searchString, string security, string expected)
        {
            var service = _container.Resolve<IFieldLookupAsyncService>();

            // BeginGetField and EndGetField are called back to back, so EndGetField receives the
            // call's own result.
            Assert.Equal(expected, service.EndGetField(service.BeginGetField(searchString, security)));
        }

        /// <summary>
        /// The function's Fields are best_eps and px_last. With index 1, the cache keys hold
        /// CUR_MKT_CAP where PX_LAST would be. With index 5, all three fields appear.
        /// </summary>
        [Theory]
        [InlineData(1, "cur_mkt_cap", "BEST_FPERIOD_OVERRIDE,BEST_DATA_SOURCE_OVERRIDE,EQY_FUND_CRNCY", "IBM US EQUITY.BEST_EPS,IBM US EQUITY.CUR_MKT_CAP")]
        [InlineData(5, "yld_ytm_mid", "BEST_FPERIOD_OVERRIDE,BEST_DATA_SOURCE_OVERRIDE,YAS_BOND_PX,SETTLE_DT", "IBM US EQUITY.BEST_EPS,IBM US EQUITY.PX_LAST,IBM US EQUITY.YLD_YTM_MID")]
        public void OverridesOfTheEditedFieldsAreListedAndCached(int index, string field, string expectedKeys, string expectedCacheKeys)
        {
            var service = _container.Resolve<IStandardSetProviderAsyncService>("FieldOverridesLookupService");
            var functionData = HostWiring.CreateFunctionData("BDP", new[] {"Security=IBM US Equity", "Fields=best_eps,px_last"});

            // The additional information passes the position and the field being edited as a Tuple
            // of int and string.
            var overrides = HostWiring.GetValuesOfSet(service, functionData, Tuple.Create(index, field)).ToList();

            Assert.Equal(expectedKeys, Keys(overrides));
            Assert.All(overrides, o => Assert.True(o.IsOverride));
            // The wiring's factory resolves the override cache as the FieldOverridesLookupService
            // singleton, so this reads the same instance the call above filled.
            var cache = _container.Resolve<IOverrideCacheService>();
            Assert.Equal(expectedCacheKeys, string.Join(",", cache.GetCacheKeys().OrderBy(k => k)));
            Assert.True(cache.TryGetOverrideFromCache("BEST_FPERIOD_OVERRIDE", out var cached));
            Assert.Equal(new object[] {"BEst Fiscal Period Override", FieldDataTypeEnum.OnDemand}, new object[] {cached.Description, cached.FieldDataType});
            // The cache entry is asked for in lower case, although the keys are listed in upper
            // case.
            Assert.Equal(2, cache.GetCacheEntry("ibm us equity.best_eps").Count);
        }

        [Fact]
        public void SyncOverridesCarryTheirOverrideOnceAndOnlyFieldsWithOverridesAreKept()
        {
            // The wiring's factory resolves this as the IFieldOverridesLookupService singleton.
            // This function data names its fields with Field, not Fields.
            var members = _container.Resolve<ISetProviderService<string>>()
                .GetValuesOfSet(HostWiring.CreateFunctionData("BDP", new[] {"Security=T 4 1/2 11/15/33 Govt", "Field=YLD_YTM_MID,DUR_ADJ_MID"}));
            var fields = _container.Resolve<IFieldOverridesLookupService>()
                .GetFieldsThatCanHaveOverrides(new[] {"PX_LAST", "DUR_ADJ_MID", "UNKNOWN"}, "T 4 1/2 11/15/33 Govt");

            // Two fields are asked for, yet each override is expected once.
            Assert.Equal(new[] {"YAS_BOND_PX=YAS Bond Price", "SETTLE_DT=Settlement Date"}, members.Select(m => m.Value + "=" + m.Description));
            // Only DUR_ADJ_MID of the three names is kept.
            Assert.Equal(new[] {"DUR_ADJ_MID"}, fields);
        }
    }
}
