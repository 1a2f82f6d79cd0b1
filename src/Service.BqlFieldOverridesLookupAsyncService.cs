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
    /// Field Overrides Lookup Service
    /// </summary>
    /// <seealso cref="Talrotro.FunctionBuilder.FieldsService.FieldOverridesLookupServiceBase" />
    /// <seealso cref="Talrotro.FunctionBuilder.Metadata.Interfaces.IStandardSetProviderAsyncService" />
    /// <seealso cref="Talrotro.FunctionBuilder.Common.Interfaces.IOverrideCacheService" />
    public class BqlFieldOverridesLookupAsyncService : FieldOverridesLookupServiceBase, IStandardSetProviderAsyncService, IOverrideCacheService
    {
        /// <summary>
        /// The security parameter identifier
        /// </summary>
        private const string SECURITY_PARAMETER_ID = "Security";

        /// <summary>
        /// The field parameter identifier
        /// </summary>
        private const string FIELD_PARAMETER_ID = "Field";

        /// <summary>
        /// The time to wait for results in ms
        /// </summary>
        private const int WaitForResultsTimeoutInMs = 5000;

        /// <summary>
        /// Gets or sets the parameters service.
        /// </summary>
        /// <value>The parameters service.</value>
        [Dependency("BqlParameters")]
        public ISearchService BqlParametersService { get; set; }

        /// <summary>
        /// Begins the get values of set.
        /// </summary>
        /// <param name="functionData">The function data.</param>
        /// <param name="additionalInformation">The additional information.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = default(object))
        {
            // Immediately return empty set if functionData was null.
            if (functionData == null)
            {
                // A null functionData gives an empty set with a null state.
                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(null, EmptyValueSet);
            }

            // Get the security parameter.
            IParameterMetadata secParameterMetaData = functionData.Parameters.Keys.FirstOrDefault(p => p.Id == SECURITY_PARAMETER_ID);
            // The security value read below is never used later, so it has no effect on the
            // results.
            if (secParameterMetaData != null && functionData.Parameters.ContainsKey(secParameterMetaData))
            {
                List<IParameterValueData> secParameterValues = functionData.Parameters[secParameterMetaData].Values.ToList();
                if (secParameterValues.Any())
                {
                    IParameterValueData paramValueData = secParameterValues.First();
                    string secString = paramValueData.ExternalValue.Any() ? paramValueData.ExternalValue.First() : paramValueData.StringValue;
                }
            }

            //Get list of all overrides
            IParameterMetadata fieldParameterMetaData = functionData.Parameters.Keys.FirstOrDefault(p => p.Id.StartsWith(FIELD_PARAMETER_ID, StringComparison.InvariantCultureIgnoreCase));

            // The first parameter whose Id starts with "Field", ignoring case, supplies the field
            // list; if none exists the result is empty.
            if (fieldParameterMetaData != null)
            {
                List<string> fieldValues = functionData.Parameters[fieldParameterMetaData].Values.SelectMany(v => v.ExternalValue).ToList();

                // A (index, value) tuple stands for a pending edit: an index inside the list
                // replaces that entry, any larger index appends it. For example, with 2 fields,
                // (1, "X") replaces the second and (5, "X") adds a third.
                Tuple<int, string> newvalue = additionalInformation as Tuple<int, string>;
                if (newvalue != null)
                {
                    if (fieldValues.Count > newvalue.Item1)
                    {
                        fieldValues[newvalue.Item1] = newvalue.Item2;
                    }
                    else
                    {
                        fieldValues.Add(newvalue.Item2);
                    }
                }

                // With no fields, even after the edit, the result falls through to the empty set.
                if (fieldValues.Count > 0)
                {
                    // Fields are upper-cased before searching, and the first one becomes the
                    // result's current value.
                    fieldValues = fieldValues.Select(f => f.ToUpper()).ToList();
                    string currentValue = fieldValues[0];
                    List<KeyDescriptionTuple> kdts = new List<KeyDescriptionTuple>();
                    // Each field gives up to 30 matches, and Union with MatchItemComparer drops
                    // duplicates across fields, keeping first-seen order.
                    fieldValues.ForEach(
                        fld => kdts = kdts.Union(this.BqlParametersService.GetMatchingEntries(fld, 30), KeyDescriptionTuple.MatchItemComparer).ToList()
                    );

                    kdts.ForEach(kdt => kdt.Header = null);    // Remove header - GetPermissibleValuesAsync caller can set this.

                    // Associate the result with the functionData parameter of the async call
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, kdts, currentValue);
                }
            }

            return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet);
        }

        /// <summary>
        /// Ends the get values of set.
        /// </summary>
        /// <param name="asyncResult">The result of the async operation.</param>
        /// <returns>Set of valid values</returns>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            // Results are taken from the async state or from the immediate result, with a wait of
            // up to 5000 ms.
            return this.GetServiceCallResults(asyncResult);
        }

        /// <summary>
        /// Tries the get override from cache.
        /// </summary>
        /// <param name="overrideId">The override identifier.</param>
        /// <param name="kdt">The KDT.</param>
        /// <returns>true if the cache has the overrideId, false otherwise.</returns>
        public bool TryGetOverrideFromCache(string overrideId, out KeyDescriptionTuple kdt)
        {
            // The whole override cache is searched; the first entry whose Key equals overrideId
            // wins, with exact case.
            kdt = this.FieldOverrides.Values.SelectMany(listofkdts => listofkdts).FirstOrDefault(cachedkdt => cachedkdt.Key == overrideId);
            return (kdt != null);
        }

        /// <summary>
        /// Gets the service call results.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>set of results.</returns>
        private IEnumerable<KeyDescriptionTuple> GetServiceCallResults(IAsyncResult result)
        {
            try
            {
                // The state is checked first; if it holds no results, the generic immediate result
                // is tried next.
                AsyncStateInfo asyncState = result.AsyncState as AsyncStateInfo;

                if (asyncState != null)
                {
                    // The wait return value is ignored; after a timeout the results are read as
                    // they stand, and null falls through.
                    asyncState.AsyncResult.AsyncWaitHandle.WaitOne(WaitForResultsTimeoutInMs);

                    if (asyncState.Results != null)
                    {
                        return asyncState.Results;
                    }
                }

                GenericAsyncResult<IEnumerable<KeyDescriptionTuple>> genericAsyncResult = result as GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>;

                if (genericAsyncResult != null)
                {
                    return genericAsyncResult.Result;
                }

                // A result of an unknown type gives an empty array, not null.
                return EmptyValueSet;
            }
            catch (Exception ex)
            {
                // Logger is used without a null check inside this catch.
                this.Logger.GetLogger(this).ErrorException("GetServiceCallResults Exception", ex);
            }
            return FieldOverridesLookupServiceBase.EmptyValueSet;
        }

        /// <summary>
        /// Async State required by gUTS when using BeginExecuteReferenceService
        /// </summary>
        /// <seealso cref="System.IDisposable" />
        private class AsyncStateInfo : IDisposable
        {
            /// <summary>
            /// Gets or sets the asynchronous result.
            /// </summary>
            /// <value>The asynchronous result.</value>
            public IAsyncResult AsyncResult { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            /// <value>The results.</value>
            public KeyDescriptionTuple[] Results { get; set; }

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                // Only the wait handle is closed here; the async result itself is left alone.
                if (this.AsyncResult != null)
                {
                    this.AsyncResult.AsyncWaitHandle.Close();
                }
            }
        }
    }
}
