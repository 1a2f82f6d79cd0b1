/*
 * Enumerations shared by the function builder: the markets a ticker or field can belong to, the
 * kinds of field data, and the sources a field's data can come from.
 */
namespace Talrotro.FunctionBuilder.Common.Enumerations
{
    /// <summary>
    /// Markets by yellow key (Equity ... Pfd, MMkt, Curmkt) and by asset class (Currency ... Pref).
    /// </summary>
    public enum MarketEnum
    {
        /// <summary>
        /// None is the zero value, so an unset MarketEnum field or property reads as None.
        /// </summary>
        None,
        Equity,
        Curncy,
        Comdty,
        Index,
        Corp,
        Govt,
        Mtge,
        Muni,
        Pfd,
        Other,
        MMkt,
        Curmkt,
        Currency,
        Fixed,
        Mortgage,
        Rate,
        Commodity,
        Pref
    }

    public enum FieldDataTypeEnum
    {
        /// <summary>
        /// Error is the zero value, so a KeyDescriptionTuple whose FieldDataType is never set
        /// reports Error.
        /// </summary>
        Error,
        Static,
        BulkDynamic,
        UndefinedCalcrt,
        DynamicIntradayBar,
        MonitorField,
        LayoutField,
        TableField,
        MultiTimeSeriesField,
        TimeSeriesOnly,
        Screening,
        OnDemand,
        Historical,
        MvMaxConstituentStatistics,
        RealTime,
        BulkFormat,
        Cyclic,
        Blotter,
        Dissem,
        Bdp,
        Bsrchcls,
        Hist,
        Numtick,
        Event,
        Ohlc,
        Beqscrn,
        Chat,
        Beqntry,
        Beqshare,
        Fundfact
    }

    public enum BbApiDataSource
    {
        Realtime,
        Reference,
        Historical,
        Intraday
    }
}
