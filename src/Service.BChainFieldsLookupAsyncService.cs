using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// B-CHAIN's BCHAIN Field Lookup Async Service
    /// </summary>
    public class BChainFieldsLookupAsyncService : IStandardSetProviderAsyncService
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        [Dependency]
        public IFbLogger Logger { get; set; }

        /// <summary>
        /// Dependency Injection: Unique instance per standard set provider (Fields.Any for B-CHAIN).
        /// </summary>
        /// <returns>An ISearchService</returns>
        [Dependency("BChainFieldsService")]
        public ISearchService BChainFieldsService { get; set; }

        /// <summary>
        /// Begins the get values of set.
        /// </summary>
        /// <param name="functionData">The function data.</param>
        /// <param name="additionalInformation">The additional information.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = default(object))
        {
            // Any exception is logged and turned into an empty immediate result, so the caller
            // never sees a throw.
            try
            {
                // Immediately return empty set if functionData was null.
                if (functionData == null)
                {
                    // A null functionData gives an empty set at once and never calls the search
                    // service.
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet);
                }

                Dictionary<string, object> targetedFilter = new Dictionary<string, object>();

                // The ChainType filter is added only when a Subtype parameter value exists;
                // otherwise the search runs unfiltered.
                string chainType = this.GetChainType(functionData);
                if (chainType != null)
                {
                    targetedFilter.Add("ChainType",
                                       chainType);
                }

                // A non-string parameter value becomes null here and is passed to the search as
                // null.
                string currentValue = functionData.CurrentParameterValue as string;

                // Invoke BChainFields SearchService with the current parameter value / target property.
                List<KeyDescriptionTuple> chainKdts =
                    BChainFieldsService.GetMatchingEntries(currentValue, 30, targetedFilter).ToList();

                // Headers are cleared on every match so the caller can set its own.
                chainKdts.ForEach(kdt => kdt.Header = null);

                // Associate the result with the functionData parameter of the async call
                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, chainKdts, currentValue);
            }
            catch (Exception ex)
            {
                // Logger is used without a null check, so a missing logger makes this catch block
                // throw.
                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% BChainFieldsLookupAsyncService can't get fields", ex);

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
            // The results travel in the immediate result from the Begin call; this always returns
            // the empty set.
            return EmptyValueSet;
        }

        /// <summary>
        /// Gets the type of the chain.
        /// </summary>
        /// <param name="functionData">The function data.</param>
        /// <returns>A string.</returns>
        private string GetChainType(IFunctionData functionData = null)
        {
            // functionData is dereferenced without a null check; the only caller has already ruled
            // out null.
            IEnumerable<string> chainTypeValues;
            if (functionData.TryGetParameterValue(ParameterSemanticsEnum.Subtype, out chainTypeValues))
            {
                // Only the first Subtype value is used; an empty value list gives null and so no
                // filter.
                return chainTypeValues.FirstOrDefault();
            }

            return null;
        }

        // Declarations

        private static readonly KeyDescriptionTuple[] EmptyValueSet = { };
    }
}
