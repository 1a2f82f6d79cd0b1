// Stand-in for the fields server's client library (Talrotro.Api.FieldsProxy): the message types
// of a field search and a field lookup, with only the members that the services use.
namespace Talrotro.Api.FieldsProxy
{
    /// <summary>
    /// Markets under both sets of names that callers use; the two names of one market share a value.
    /// </summary>
    public enum Market
    {
        MARKET_EQUITY,
        MARKET_FXCURRENCY,
        MARKET_BOND,
        MARKET_MTGE,
        MARKET_MONEYMARKET,
        MARKET_COMMODITY,
        MARKET_MUNI,
        MARKET_PFD,
        MARKET_LOC,
        MARKET_INDEX,
        MARKET_OTHER,
        Equity = MARKET_EQUITY,
        Curmkt = MARKET_FXCURRENCY,
        Govt = MARKET_BOND,
        Mtge = MARKET_MTGE,
        MMkt = MARKET_MONEYMARKET,
        Comdty = MARKET_COMMODITY,
        Muni = MARKET_MUNI,
        Pfd = MARKET_PFD,
        Corp = MARKET_LOC,
        Index = MARKET_INDEX,
        Other = MARKET_OTHER
    }

    public enum CalcrtType
    {
        NONE, CYCLIC, BLOTTER, DISSEM, BDP, BSRCHCLS, HIST, NUMTICK, EVENT, OHLC, BEQSCRN, CHAT, BEQNTRY, BEQSHARE, FUNDFACT,
        BulkDynamic, UndefinedCalcrt, DynamicIntradayBar, MonitorField, LayoutField, TableField, MultiTimeSeriesField,
        TimeSeriesOnly, Screening, OnDemand, Historical, MvMaxConstituentStatistics, RealTime, BulkFormat
    }

    public enum ApiDatasource { Unknown, Realtime, Reference, Historical, Intraday }

    public enum ContentFilter { Realtime, Static, Bulk, Historical, Reference }

    public enum IncludeOrExclude { Include }

    public enum ItemChoiceType { name }

    public enum RelationshipClass { OverriddenBy }

    public class FieldsSearchSpecification
    {
        public BaseSearchSpecification BaseSearchSpec { get; set; }
        public int calcrtTimeout { get; set; }
        public bool calcrtTimeoutSpecified { get; set; }
        public string security { get; set; }
    }

    public class BaseSearchSpecification
    {
        public string FilterString { get; set; }
        public int Language { get; set; }
        public Window Window { get; set; }
        public bool returnProperties { get; set; }
        public bool returnPropertiesSpecified { get; set; }
        public MarketSpecification[] Markets { get; set; }
        public ContentFilter[] ContentFilter { get; set; }
        public FilterGroup PropertyFilter { get; set; }
    }

    public class Window
    {
        public int Offset { get; set; }
        public int Count { get; set; }
    }

    public class MarketSpecification
    {
        public IncludeOrExclude InclusionRule { get; set; }
        public bool InclusionRuleSpecified { get; set; }
        public Market Market { get; set; }
    }

    public class FilterGroup
    {
        public PropertyFilter[] filters { get; set; }
    }

    public class PropertyFilter
    {
        public bool hasValue { get; set; }
        public PropertyValue propertyValue { get; set; }
    }

    public class PropertyValue
    {
        public string id { get; set; }
        public string value { get; set; }
    }

    public class FieldLookupSpecification
    {
        public FieldLookupIdentifier[] LookupIds { get; set; }
        public int Language { get; set; }
        public FieldAttributeMask fieldAttributeMask { get; set; }
        public string customizationId { get; set; }
    }

    public class FieldLookupIdentifier
    {
        public string Item { get; set; }
        public ItemChoiceType ItemElementName { get; set; }
    }

    public class FieldAttributeMask
    {
        public bool mnemonic { get; set; }
        public bool mnemonicSpecified { get; set; }
        public bool returnProperties { get; set; }
        public bool returnPropertiesSpecified { get; set; }
        public RelationshipMask relationshipMask { get; set; }
    }

    public class RelationshipMask
    {
        public bool calcrtType { get; set; }
        public bool calcrtTypeSpecified { get; set; }
        public bool description { get; set; }
        public bool descriptionSpecified { get; set; }
        public bool extendedDescription { get; set; }
        public bool extendedDescriptionSpecified { get; set; }
        public bool mnemonic { get; set; }
        public bool mnemonicSpecified { get; set; }
        public bool returnProperties { get; set; }
        public bool returnPropertiesSpecified { get; set; }
        public RelationshipWindow[] relationshipWindows { get; set; }
    }

    public class RelationshipWindow
    {
        public RelationshipClass relationshipClass { get; set; }
        public int startIndex { get; set; }
        public bool startIndexSpecified { get; set; }
        public int maxResults { get; set; }
        public bool maxResultsSpecified { get; set; }
    }

    public class FieldsServiceDesktopResponse
    {
        public ResponseItem[] ResponseItems { get; set; }
    }

    /// <summary>
    /// Item is a FieldsSearchResponse or a FieldLookupResponse.
    /// </summary>
    public class ResponseItem
    {
        public object Item { get; set; }
    }

    public class FieldsSearchResponse
    {
        public FieldsSearchResponseInfo FieldInfo { get; set; }
    }

    public class FieldsSearchResponseInfo
    {
        public FieldIdentity Identity { get; set; }
        public string ExtendedDescription { get; set; }
        public double Relevance { get; set; }
        public bool RelevanceSpecified { get; set; }
        public FieldAttributes Attributes { get; set; }
    }

    public class FieldLookupResponse
    {
        public bool FieldFound { get; set; }
        public FieldLookupInfo FieldInfo { get; set; }
    }

    public class FieldLookupInfo
    {
        public FieldIdentity Identity { get; set; }
        public FieldAttributes Attributes { get; set; }
    }

    public class FieldIdentity
    {
        public string Id { get; set; }
        public string Mnemonic { get; set; }
        public string Definition { get; set; }
        public string ExtendedDescription { get; set; }
        public CalcrtType CalcrtType { get; set; }
    }

    public class FieldAttributes
    {
        public ApiDatasource[] ApiDatasourceFlags { get; set; }
        public CalcrtType CalcrtType { get; set; }
        public bool CalcrtTypeSpecified { get; set; }
        public OverrideInfo OverrideInfo { get; set; }
    }

    public class OverrideInfo
    {
        public FieldOverride[] CanBeOverriddenBy { get; set; }
    }

    public class FieldOverride
    {
        public FieldIdentity FieldId { get; set; }
    }
}
