// Stand-in for the editor host's wiring: builds the Unity container the way the host does, makes
// the function data of a function being filled in and calls a set provider the way the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.FieldsService;
using Talrotro.FunctionBuilder.Metadata.Data;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Parsers;
using Talrotro.FunctionBuilder.ParamsService;
using Unity;
using Unity.Injection;

namespace EditorHost
{
    public static class HostWiring
    {
        public static IUnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IFbLogger>(new StderrLogger());
            var worksheet = new Worksheet();
            container.RegisterInstance(worksheet);
            container.RegisterInstance<IExternalValueReferenceParser>(worksheet);
            container.RegisterInstance<IExternalValueService>(worksheet);
            container.RegisterInstance<ISearchService>("BqlFieldsService", new ListSearchService(
                ("px_last", "Last Price", null), ("px_volume", "Volume", null), ("px_high", "High Price", null),
                ("cur_mkt_cap", "Current Market Cap", null), ("sales_rev_turn", "Revenue", null), ("pe_ratio", "Price Earnings Ratio", null)));
            container.RegisterInstance<ISearchService>("BqlParameters", new ListSearchService(
                ("dates", "Date range of PX_LAST, PX_VOLUME", null), ("fill", "Fill method of PX_LAST", null),
                ("currency", "Currency of PX_LAST, CUR_MKT_CAP", null), ("per", "Periodicity of PX_VOLUME", null)));
            container.RegisterInstance<ISearchService>("BChainFieldsService", new ListSearchService(
                ("FUT_CHAIN", "Futures Chain", "Futures"), ("FUT_CHAIN_LAST_TRADE_DATES", "Futures Chain Last Trade Dates", "Futures"),
                ("OPT_CHAIN", "Option Chain", "Options"), ("OPT_CHAIN_STRIKES", "Option Chain Strikes", "Options"),
                ("CHAIN_TICKERS", "Chain Tickers", null)));
            container.RegisterInstance<IStandardSetProviderAsyncService>(SetProviderServices.MarketSectorService.ToString(), new MarketSectorLookup());
            container.RegisterInstance<IFunctionParamsService>("BView.stk", new BViewParametersService());

            container.RegisterSingleton<DefaultFieldsService>("DefaultFieldsService", new InjectionConstructor("DefaultFields.xml"));
            container.RegisterSingleton<DefaultFieldsService>("DefaultBqlFieldsService", new InjectionConstructor("DefaultBqlFields.xml"));

            container.RegisterSingleton<IStandardSetProviderAsyncService, FieldsLookupAsyncService>(SetProviderServices.FieldsLookupService.ToString());
            container.RegisterSingleton<IStandardSetProviderAsyncService, FieldOverridesLookupAsyncService>("FieldOverridesLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, BqlFieldsLookupAsyncService>("BqlFieldsLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, BqlFieldOverridesLookupAsyncService>("BqlFieldOverridesLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, BChainFieldsLookupAsyncService>("BChainFieldsLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, SWPMFieldsLookupAsyncService>("SWPMFieldsLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, UdFieldsLookupAsyncService>("UdFieldsLookupService");
            container.RegisterSingleton<IStandardSetProviderAsyncService, ViaFieldsAsyncService>("ViaFieldsService");
            container.RegisterSingleton<IFieldLookupAsyncService, FieldLookupAsyncService>();
            container.RegisterFactory<IOverrideCacheService>(c => c.Resolve<IStandardSetProviderAsyncService>("FieldOverridesLookupService"));
            container.RegisterSingleton<IFieldOverridesLookupService, FieldOverridesLookupService>();
            container.RegisterFactory<ISetProviderService<string>>(c => c.Resolve<IFieldOverridesLookupService>());
            return container;
        }

        /// <summary>
        /// The function data for FUNCTION[:FLAG,FLAG] with parameters NAME=VALUE[,VALUE...] and the
        /// text typed so far. A parameter named like a ParameterSemanticsEnum member carries that semantics.
        /// </summary>
        public static FunctionData CreateFunctionData(string function, IEnumerable<string> parameters, string typed = null)
        {
            var idAndFlags = function.Split(new[] {':'}, 2);
            var functionData = new FunctionData
            {
                FunctionMetadata = new FunctionMetadata
                {
                    Id = idAndFlags[0],
                    BbFunctionFlags = idAndFlags.Length > 1 ? (BbFunctionFlagsEnum)Enum.Parse(typeof(BbFunctionFlagsEnum), idAndFlags[1]) : BbFunctionFlagsEnum.None
                },
                CurrentParameterValue = typed
            };
            foreach (var parameter in parameters)
            {
                var nameAndValues = parameter.Split(new[] {'='}, 2);
                Enum.TryParse(nameAndValues[0], out ParameterSemanticsEnum semantics);
                functionData.Parameters[new ParameterMetadata {Id = nameAndValues[0], ParameterSemantics = semantics}] = new ParameterData
                {
                    Values = nameAndValues[1].Split(',').Select(v => new ParameterValueData {StringValue = v, ExternalValue = new[] {v}}).ToList()
                };
            }
            return functionData;
        }

        /// <summary>
        /// Calls a set provider as the editor does: an immediate result gives its Result, any other
        /// is ended once it has completed.
        /// </summary>
        public static IEnumerable<KeyDescriptionTuple> GetValuesOfSet(IStandardSetProviderAsyncService service, IFunctionData functionData, object additionalInformation = null)
        {
            var asyncResult = service.BeginGetValuesOfSet(functionData, additionalInformation);
            if (asyncResult is GenericAsyncResult<IEnumerable<KeyDescriptionTuple>> immediate)
                return immediate.Result;
            asyncResult.AsyncWaitHandle.WaitOne();
            return service.EndGetValuesOfSet(asyncResult);
        }
    }
}
