using System;

namespace Talrotro.FunctionBuilder.Metadata.Enumerations
{
    [Flags]
    public enum BbFunctionFlagsEnum
    {
        None = 0,
        EMRS_Enabled = 1,
        HistoricalFunction = 2,
        ReferenceFunction = 4
    }

    public enum FbParameterTypeEnum
    {
        Standard,
        StandardSetAndRealtime
    }

    public enum ParameterSemanticsEnum
    {
        None,
        Subtype
    }

    /// <summary>
    /// The set providers that services look up in the container; each name is its registration name.
    /// </summary>
    public enum SetProviderServices
    {
        MarketSectorService,
        FieldsLookupService
    }
}
