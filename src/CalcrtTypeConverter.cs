/*
 * Maps the fields proxy's CalcrtType values onto the builder's own FieldDataTypeEnum. Each listed
 * proxy value goes to the member of the same name. Any value without an explicit case maps to
 * Static.
 */
using Talrotro.FunctionBuilder.Common.Enumerations;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public static class CalcrtTypeConverter
    {
        /// <summary>
        /// Has no state, so the result depends only on the argument and needs no setup before a
        /// call.
        /// </summary>
        public static FieldDataTypeEnum GetFieldDataType(Talrotro.Api.FieldsProxy.CalcrtType calcrtType)
        {
            switch (calcrtType)
            {
                case Talrotro.Api.FieldsProxy.CalcrtType.BulkDynamic:
                    return FieldDataTypeEnum.BulkDynamic;
                case Talrotro.Api.FieldsProxy.CalcrtType.UndefinedCalcrt:
                    return FieldDataTypeEnum.UndefinedCalcrt;
                case Talrotro.Api.FieldsProxy.CalcrtType.DynamicIntradayBar:
                    return FieldDataTypeEnum.DynamicIntradayBar;
                case Talrotro.Api.FieldsProxy.CalcrtType.MonitorField:
                    return FieldDataTypeEnum.MonitorField;
                case Talrotro.Api.FieldsProxy.CalcrtType.LayoutField:
                    return FieldDataTypeEnum.LayoutField;
                case Talrotro.Api.FieldsProxy.CalcrtType.TableField:
                    return FieldDataTypeEnum.TableField;
                case Talrotro.Api.FieldsProxy.CalcrtType.MultiTimeSeriesField:
                    return FieldDataTypeEnum.MultiTimeSeriesField;
                case Talrotro.Api.FieldsProxy.CalcrtType.TimeSeriesOnly:
                    return FieldDataTypeEnum.TimeSeriesOnly;
                case Talrotro.Api.FieldsProxy.CalcrtType.Screening:
                    return FieldDataTypeEnum.Screening;
                case Talrotro.Api.FieldsProxy.CalcrtType.OnDemand:
                    return FieldDataTypeEnum.OnDemand;
                case Talrotro.Api.FieldsProxy.CalcrtType.Historical:
                    return FieldDataTypeEnum.Historical;
                case Talrotro.Api.FieldsProxy.CalcrtType.MvMaxConstituentStatistics:
                    return FieldDataTypeEnum.MvMaxConstituentStatistics;
                case Talrotro.Api.FieldsProxy.CalcrtType.RealTime:
                    return FieldDataTypeEnum.RealTime;
                case Talrotro.Api.FieldsProxy.CalcrtType.BulkFormat:
                    return FieldDataTypeEnum.BulkFormat;
                // The fallback covers every CalcrtType member not listed above and any undefined
                // numeric value cast to the enum; all of them become FieldDataTypeEnum.Static. No
                // case above returns Static explicitly, so this is the only way to get it.
                default:
                    return FieldDataTypeEnum.Static;
            }
        }
    }
}
