// Stand-in for the fields server (Talrotro.OfficeTools.DataModel.Basv): the proxy answers field
// searches and field lookups from a small catalog of its own instead of calling the server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talrotro.Api.FieldsProxy;
using static Talrotro.Api.FieldsProxy.ContentFilter;
using DS = Talrotro.Api.FieldsProxy.ApiDatasource;

namespace Talrotro.OfficeTools.DataModel.Basv
{
    public enum BASRouterType { XlFieldsService }

    /// <summary>
    /// Where the server is reached; the catalog needs none of it.
    /// </summary>
    public class ServiceInformation
    {
        public ServiceInformation(BASRouterType routerType, string serviceName, int majorVersion, int minorVersion)
        {
        }
    }

    public class FieldsServiceProxyBasv : IFieldsServiceProxy
    {
        private class CatalogField
        {
            public CatalogField(string mnemonic, string definition, string id, CalcrtType calcrtType)
            {
                Mnemonic = mnemonic;
                Definition = definition;
                ExtendedDescription = definition + " (" + mnemonic + ")";
                Id = id;
                CalcrtType = calcrtType;
            }

            public readonly string Mnemonic, Definition, ExtendedDescription, Id;
            public readonly CalcrtType CalcrtType;
            public ContentFilter[] Content;
            public DS[] DataSources;
            public Market[] Markets = new Market[0];
            public string[] OverriddenBy = new string[0];
            public string FieldType;
        }

        private static readonly Market[] Bonds = { Market.Govt, Market.Corp, Market.Muni };
        private static readonly Market[] Equity = { Market.Equity };

        /// <summary>
        /// Fields with no markets apply to all; FieldType is the "ftype" property (8: a group of fields);
        /// a field with no data sources is answered without attributes.
        /// </summary>
        private static readonly CatalogField[] Catalog =
        {
            new CatalogField("PX_LAST", "Last Price", "PR005", CalcrtType.CYCLIC)
                {Content = new[] {Realtime, Static, Historical, Reference}, DataSources = new[] {DS.Realtime, DS.Reference, DS.Historical, DS.Intraday}},
            new CatalogField("PX_OPEN", "Open Price", "PR002", CalcrtType.CYCLIC)
                {Content = new[] {Realtime, Historical}, DataSources = new[] {DS.Realtime, DS.Historical, DS.Intraday}},
            new CatalogField("PX_VOLUME", "Volume", "PR013", CalcrtType.CYCLIC)
                {Content = new[] {Realtime, Historical}, DataSources = new[] {DS.Realtime, DS.Historical}},
            new CatalogField("VOLUME_AVG_30D", "30 Day Average Volume", "PR129", CalcrtType.BDP)
                {Content = new[] {Static, Historical, Reference}, DataSources = new[] {DS.Reference, DS.Historical}},
            new CatalogField("PX_OFFICIAL_CLOSE", "Official Closing Price", "PR088", CalcrtType.HIST)
                {Content = new[] {Historical}, DataSources = new[] {DS.Historical}},
            new CatalogField("PX_TO_BOOK_RATIO", "Price to Book Ratio", "RR010", CalcrtType.BDP)
                {Content = new[] {Static, Historical, Reference}, DataSources = new[] {DS.Reference, DS.Historical}, Markets = Equity},
            new CatalogField("CUR_MKT_CAP", "Current Market Cap", "RR902", CalcrtType.BDP)
                {Content = new[] {Realtime, Static}, DataSources = new[] {DS.Realtime, DS.Reference}, Markets = Equity, OverriddenBy = new[] {"EQY_FUND_CRNCY"}},
            new CatalogField("EQY_FUND_CRNCY", "Fundamental Currency", "RX001", CalcrtType.OnDemand)
                {Content = new[] {Static}, DataSources = new[] {DS.Reference}, Markets = Equity},
            new CatalogField("EQY_SH_OUT", "Shares Outstanding", "RX002", CalcrtType.BDP)
                {Content = new[] {Static}, Markets = Equity},
            new CatalogField("BEST_EPS", "BEst EPS", "BE008", CalcrtType.BDP)
                {Content = new[] {Static, Historical}, DataSources = new[] {DS.Reference, DS.Historical}, Markets = Equity, OverriddenBy = new[] {"BEST_FPERIOD_OVERRIDE", "BEST_DATA_SOURCE_OVERRIDE"}},
            new CatalogField("BEST_FPERIOD_OVERRIDE", "BEst Fiscal Period Override", "BE100", CalcrtType.OnDemand)
                {Content = new[] {Static}, DataSources = new[] {DS.Reference}, Markets = Equity},
            new CatalogField("BEST_DATA_SOURCE_OVERRIDE", "BEst Data Source Override", "BE101", CalcrtType.OnDemand)
                {Content = new[] {Static}, DataSources = new[] {DS.Reference}, Markets = Equity},
            new CatalogField("YLD_YTM_MID", "Yield to Maturity (Mid)", "YL001", CalcrtType.BDP)
                {Content = new[] {Realtime, Static, Historical}, DataSources = new[] {DS.Realtime, DS.Reference, DS.Historical}, Markets = Bonds, OverriddenBy = new[] {"YAS_BOND_PX", "SETTLE_DT"}},
            new CatalogField("DUR_ADJ_MID", "Adjusted Duration (Mid)", "RK005", CalcrtType.BDP)
                {Content = new[] {Static, Historical}, DataSources = new[] {DS.Reference, DS.Historical}, Markets = Bonds, OverriddenBy = new[] {"YAS_BOND_PX", "SETTLE_DT"}},
            new CatalogField("YAS_BOND_PX", "YAS Bond Price", "YS001", CalcrtType.RealTime)
                {Content = new[] {Static}, DataSources = new[] {DS.Reference}, Markets = Bonds},
            new CatalogField("SETTLE_DT", "Settlement Date", "SE001", CalcrtType.OnDemand)
                {Content = new[] {Static}, DataSources = new[] {DS.Reference}, Markets = Bonds},
            new CatalogField("INDX_MEMBERS", "Index Members", "IN001", CalcrtType.BDP)
                {Content = new[] {Bulk}, DataSources = new[] {DS.Reference}, Markets = new[] {Market.Index}},
            new CatalogField("(UD_001)U1234567", "Adjusted Revenue", "UD-ADJ_REVENUE", CalcrtType.BDP)
                {Content = new[] {Static, Historical}, DataSources = new[] {DS.Reference}},
            new CatalogField("(UD_002)U1234568", "Net Debt to Equity", "UD-NET_DEBT_EQUITY", CalcrtType.BDP)
                {Content = new[] {Static, Historical}, DataSources = new[] {DS.Reference}},
            new CatalogField("MY_PRICE_FIELDS", "My Price Fields", "FG001", CalcrtType.NONE)
                {Content = new[] {Realtime, Static, Historical, Reference}, DataSources = new[] {DS.Realtime}, FieldType = "8"},
        };

        public FieldsServiceProxyBasv(ServiceInformation serviceInformation, int timeoutMs)
        {
        }

        public IAsyncResult BeginFieldsSearch(FieldsSearchSpecification searchSpecification, AsyncCallback callback, object state)
        {
            return Answer(() => Search(searchSpecification.BaseSearchSpec), callback, state);
        }

        public IAsyncResult BeginFieldsLookup(FieldLookupSpecification lookupSpecification, AsyncCallback callback, object state)
        {
            return Answer(() => Lookup(lookupSpecification), callback, state);
        }

        public FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult asyncResult)
        {
            return ((Task<FieldsServiceDesktopResponse>)asyncResult).Result;
        }

        /// <summary>
        /// Completes the call before returning; the callback runs before the wait handle is handed out.
        /// </summary>
        private static IAsyncResult Answer(Func<ResponseItem[]> reply, AsyncCallback callback, object state)
        {
            var call = new Task<FieldsServiceDesktopResponse>(_ => new FieldsServiceDesktopResponse {ResponseItems = reply()}, state);
            call.RunSynchronously();
            callback?.Invoke(call);
            return call;
        }

        private static ResponseItem[] Search(BaseSearchSpecification spec)
        {
            var text = spec.FilterString ?? string.Empty;
            var markets = (spec.Markets ?? new MarketSpecification[0]).Select(m => m.Market).ToList();
            var rejectedTypes = (spec.PropertyFilter?.filters ?? new PropertyFilter[0])
                .Where(f => !f.hasValue && f.propertyValue?.id == "ftype").Select(f => f.propertyValue.value).ToList();
            return Catalog
                .Select(f => new {Field = f, Relevance = Relevance(f, text)})
                .Where(m => m.Relevance > 0)
                .Where(m => markets.Count == 0 || m.Field.Markets.Length == 0 || m.Field.Markets.Intersect(markets).Any())
                .Where(m => spec.ContentFilter == null || m.Field.Content.Intersect(spec.ContentFilter).Any())
                .Where(m => !rejectedTypes.Contains(m.Field.FieldType))
                .OrderByDescending(m => m.Relevance)
                .Skip(spec.Window?.Offset ?? 0).Take(spec.Window?.Count ?? int.MaxValue)
                .Select(m => new ResponseItem
                {
                    Item = new FieldsSearchResponse
                    {
                        FieldInfo = new FieldsSearchResponseInfo
                        {
                            Identity = Identity(m.Field),
                            ExtendedDescription = m.Field.ExtendedDescription,
                            Relevance = m.Relevance,
                            RelevanceSpecified = true,
                            Attributes = m.Field.DataSources == null ? null : new FieldAttributes {ApiDatasourceFlags = m.Field.DataSources, CalcrtType = m.Field.CalcrtType, CalcrtTypeSpecified = true}
                        }
                    }
                }).ToArray();
        }

        /// <summary>
        /// Exact mnemonic 3, mnemonic prefix 2, text in the mnemonic, definition or id 1, else 0.
        /// </summary>
        private static double Relevance(CatalogField field, string text)
        {
            if (field.Mnemonic.Equals(text, StringComparison.OrdinalIgnoreCase)) return 3;
            if (field.Mnemonic.StartsWith(text, StringComparison.OrdinalIgnoreCase)) return 2;
            return new[] {field.Mnemonic, field.Definition, field.Id}.Any(s => s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) ? 1 : 0;
        }

        private static ResponseItem[] Lookup(FieldLookupSpecification spec)
        {
            var window = spec.fieldAttributeMask?.relationshipMask?.relationshipWindows?
                .FirstOrDefault(w => w.relationshipClass == RelationshipClass.OverriddenBy);
            return spec.LookupIds.Select(id =>
            {
                var field = Catalog.FirstOrDefault(f => f.Mnemonic.Equals(id.Item, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                    return new ResponseItem {Item = new FieldLookupResponse {FieldFound = false}};
                var overrides = window == null ? null : field.OverriddenBy.Skip(window.startIndex).Take(window.maxResults)
                    .Select(o => new FieldOverride {FieldId = Identity(Catalog.First(f => f.Mnemonic == o))}).ToArray();
                return new ResponseItem
                {
                    Item = new FieldLookupResponse
                    {
                        FieldFound = true,
                        FieldInfo = new FieldLookupInfo
                        {
                            Identity = Identity(field),
                            Attributes = new FieldAttributes {OverrideInfo = new OverrideInfo {CanBeOverriddenBy = overrides}}
                        }
                    }
                };
            }).ToArray();
        }

        private static FieldIdentity Identity(CatalogField field)
        {
            return new FieldIdentity
            {
                Id = field.Id,
                Mnemonic = field.Mnemonic,
                Definition = field.Definition,
                ExtendedDescription = field.ExtendedDescription,
                CalcrtType = field.CalcrtType
            };
        }
    }
}
