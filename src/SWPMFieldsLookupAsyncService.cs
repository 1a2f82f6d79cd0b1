using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Talrotro.FunctionBuilder.Common;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Data;
using Talrotro.FunctionBuilder.Common.Helpers;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Parsers;
using Talrotro.FunctionBuilder.ParamsService;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// A framework service that can be wired up in the editor host as a persona service and that returns function fields for SWPM functions.
    /// </summary>
    public class SWPMFieldsLookupAsyncService : IStandardSetProviderAsyncService
    {
        private const string OBJECT_ID = "ObjectID";
        private readonly object _syncObject = new object();
        private static readonly KeyDescriptionTuple[] EmptyValueSet = new KeyDescriptionTuple[0];

        /// <summary>
        /// Gets/sets the Unity container
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets/sets the fb logger
        /// </summary>
        [Dependency]
        public IFbLogger Logger { get; set; }

        /// <summary>
        /// Gets/sets the external value reference parser
        /// </summary>
        [Dependency]
        public IExternalValueReferenceParser ExternalValueReferenceParser { get; set; }

        /// <summary>
        /// Gets/sets the external value service
        /// </summary>
        [Dependency]
        public IExternalValueService ExternalValueService { get; set; }

        private const int ServiceTimeoutInMs = 4000;

        /// <summary>
        /// Initiate an asynchronous call to get function fields for SWPM functions.
        /// </summary>
        /// <param name="functionData">The function data supplied by the host application; for this particular implementation it's the value of the Securities parameter. May be null.</param>
        /// <param name="additionalInformation">Additional information as supplied by the framework; for this particular implementation it's null. May be null.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = null)
        {
            try
            {
                if (functionData is null)
                {
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData: functionData, result: EmptyValueSet);
                }

                var securities = string.Empty;
                var objectIdParameter = functionData.Parameters.Keys.FirstOrDefault(p => p.Id == OBJECT_ID);
                if ((objectIdParameter is not null) && functionData.Parameters.ContainsKey(objectIdParameter))
                {
                    var securityParameterValues = functionData.Parameters[objectIdParameter].Values.ToList();
                    if (securityParameterValues.Any())
                    {
                        securities = securityParameterValues.First().StringValue;
                        if ((!string.IsNullOrWhiteSpace(securities)) && ExternalValueReferenceParser.GetIsExternalValueReference(securities))
                        {
                            try
                            {
                                var evr = new ExternalValue
                                {
                                    IsValueLiteral = true,
                                    TextValue = securities
                                };
                                var getEVResult = ExternalValueService.GetExternalValueAsync(new[] { evr });
                                getEVResult.Wait(500);   // got to briefly bock here and run the risk of deadlock, Can't return Task or else framework will throw in addin mode
                                if (getEVResult.IsCompleted)
                                {
                                    var externalValues = getEVResult.Result.ToArray();
                                    if (externalValues.Any())
                                    {
                                        var resolvedValue = externalValues.First().ResolvedValue;
                                        if (!string.IsNullOrWhiteSpace(resolvedValue))
                                        {
                                            DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% SWPMFieldsLookupAsyncService.BeginGetValuesOfSet got external value '{resolvedValue}' for security '{securities}'");
                                            securities = resolvedValue;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% SWPMFieldsLookupAsyncService can't get external value for: " + securities, ex);
                            }
                        }
                    }
                }
                return FunctionParamsServiceFactory
                    .Create("BView.stk", Container)
                    .PromiseGetFunctionParameters("BView.stk", securities);
            }
            catch (Exception ex)
            {
                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% SWPMFieldsLookupAsyncService can't get fields", ex);
                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData: functionData, result: EmptyValueSet);
            }

        }

        /// <summary>
        /// End the async call and return the result.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the BeginGetValuesOfSet method.</param>
        /// <returns>An enumeration of KeyDescriptionTuples where the Key property is the field id, and the Description property is the field description or the field full display name. The enumeration should place the fields in the order they should be sorted for display.</returns>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            var task = asyncResult as Task<IEnumerable<FunctionParameter>>;
            if (task is null)
            {
                return EmptyValueSet;
            }
            var kdPairs = task.Result.Select(p => new KeyDescriptionTuple { Key = p.Name, Description = p.ShortDescription }).ToList();
            kdPairs.Insert(0, new KeyDescriptionTuple { Key = "ALL", Description = "All" });
            return kdPairs;
        }

        private void DebugAndLogInfo(string s)
        {
#if DEBUG
            Debug.WriteLine("SWPMFieldsLookupAsyncService: " + s);
#endif
            Logger?.GetLogger(this).Info(s);
        }
    }
}
