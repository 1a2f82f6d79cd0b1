using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// Fields Lookup Async Service
    /// </summary>
    public class BqlFieldsLookupAsyncService : IStandardSetProviderAsyncService
    {
        /// <summary>
        /// Our empty value set
        /// </summary>
        /// <value>The empty value set.</value>
        private static readonly KeyDescriptionTuple[] EmptyValueSet = {};

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        [Dependency]
        public IFbLogger Logger { get; set; }

        /// <summary>
        /// Dependency Injection: Unique instance per standard set provider.
        /// </summary>
        /// <value>The default service.</value>
        [Dependency("DefaultBqlFieldsService")]
        public DefaultFieldsService DefaultFieldsService { get; set; }

        /// <summary>
        /// Gets or sets the fields service.
        /// </summary>
        /// <value>The fields service.</value>
        [Dependency("BqlFieldsService")]
        public ISearchService BqlFieldsService { get; set; }

        /// <summary>
        /// Begins the get values of set.
        /// </summary>
        /// <param name="functionData">The function data.</param>
        /// <param name="additionalInformation">The additional information.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = default(object))
        {
            // Any exception is logged and gives an empty immediate result.
            try
            {
                // Immediately return empty set if functionData was null.
                if (functionData == null)
                {
                    // A null functionData gives an empty set without calling any service.
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet);
                }

                // The default service is always given an empty function name.
                string functionName = string.Empty;
                string currentValue = functionData.CurrentParameterValue as string;

                // With typed text the search service gives up to 30 matches; with null or empty
                // text the default field list is used instead.
                if (!string.IsNullOrEmpty(currentValue))
                {
                    // Invoke BqlFields SearchService with the current parameter value / target property.
                    List<KeyDescriptionTuple> values =
                        BqlFieldsService.GetMatchingEntries(currentValue, 30).ToList();

                    // Headers are cleared so the caller can set its own.
                    values.ForEach(kdt => kdt.Header = null);

                    // Associate the result with the functionData parameter of the async call
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, values, currentValue);
                }
                else
                {
                    // The default list result is created with a null current value and a final
                    // flag of true, unlike the search branch.
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData,
                                            DefaultFieldsService.GetValuesOfSet(functionData, functionName), null, true);
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% BqlFieldsLookupAsyncService can't get fields", ex);

                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet);
            }
        }

        /// <summary>
        /// Ends the get values of set.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult</param>
        /// <returns>A KeyDescriptionTuple IEnumerable</returns>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            // Results come back in the immediate result from the Begin call; this always returns
            // the empty set.
            return EmptyValueSet;
        }
    }
}
