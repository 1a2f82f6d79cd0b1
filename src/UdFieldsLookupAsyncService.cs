using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.ExtensionMethods;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// A framework service that can be wired up in the editor host as a persona service and that returns function fields for current UD.
    /// This service is implemented with a caching pattern such that the first call to fetch fields takes the normal expected
    /// time to find the fields, but subsequent calls within 15 seconds return far faster such that the autocomplete experience is smooth.
    /// </summary>
    public class UdFieldsLookupAsyncService : IStandardSetProviderAsyncService
    {
        private const double CACHE_EXPIRATION_MS = 15000.0;
        private static readonly KeyDescriptionTuple[] EmptyValueSet = new KeyDescriptionTuple[0];
        private object _syncObject = new object();
        private volatile KeyDescriptionTuple[] _allFields;
        private volatile Timer _cacheExpirationTimer;

        /// <summary>
        /// Gets/sets the Unity container
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Lazily instantiated object that's consulted if there are no fields in cache
        /// </summary>
        private IStandardSetProviderAsyncService FieldsLookupAsyncService { get; set; }

        /// <summary>
        /// Initiate an asynchronous call to get function fields for current UD.
        /// </summary>
        /// <param name="functionData">The function data supplied by the host application; its current parameter value is used to filter the fields.</param>
        /// <param name="additionalInformation">Additional information as supplied by the framework; for this particular implementation it's null. May be null.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = null)
        {
#if DEBUG
            Debug.WriteLine("UdFieldsLookupAsyncService.BeginGetValuesOfSet");
#endif
            if (_allFields is null && functionData is not null)
            {
                lock (_syncObject)
                {
                    if (_allFields is null)
                    {
                        FieldsLookupAsyncService ??= Container.Resolve<IStandardSetProviderAsyncService>(SetProviderServices.FieldsLookupService.ToString());
                        var fieldLookupFunctionData = functionData.Clone();
                        fieldLookupFunctionData.CurrentParameterValue = "UD-";
                        var iar = FieldsLookupAsyncService.BeginGetValuesOfSet(fieldLookupFunctionData);
                        Func<IFunctionData, IAsyncResult, IEnumerable<KeyDescriptionTuple>> endFieldsLookupAsyncServiceCallAndReturnResults = EndFieldsLookupAsyncServiceCallAndReturnResults;
                        return endFieldsLookupAsyncServiceCallAndReturnResults.BeginInvoke(functionData, iar, null,
                            new Tuple<IFunctionData, IAsyncResult>(functionData, iar));
                    }
                }
            }
            
            return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData,
                GetResultSetFromAllFields(functionData));
        }

        /// <summary>
        /// End the async call and return the result.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the BeginGetValuesOfSet method.</param>
        /// <returns>An enumeration of KeyDescriptionTuples where the Key property is the field id, and the Description property is the field description or the field full display name. The enumeration should place the fields in the order they should be sorted for display.</returns>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
#if DEBUG
            Debug.WriteLine("UdFieldsLookupAsyncService.EndGetValuesOfSet");
#endif
            if (asyncResult is AsyncResult ar)
            {
                if (ar.AsyncDelegate is Func<IFunctionData, IAsyncResult, IEnumerable<KeyDescriptionTuple>> func
                    && asyncResult.AsyncState is Tuple<IFunctionData, IAsyncResult> tuple)
                {
                    var functionData = tuple.Item1;
                    if (functionData is not null)
                        return func.EndInvoke(asyncResult);
                }
            }
            return EmptyValueSet;
        }

        /// <summary>
        /// End the async fields lookup service call, stash the value in a local cache, reset the cache retention timer and return the values (already stripped appropriately as needed)
        /// </summary>
        /// <param name="functionData">consulted for param definition</param>
        /// <param name="fieldsLookupAsyncServiceIar">async call to end</param>
        /// <returns>the service set to use</returns>
        private IEnumerable<KeyDescriptionTuple> EndFieldsLookupAsyncServiceCallAndReturnResults(IFunctionData functionData, IAsyncResult fieldsLookupAsyncServiceIar)
        {
            lock (_syncObject)
            {
                _allFields = FieldsLookupAsyncService.EndGetValuesOfSet(fieldsLookupAsyncServiceIar).ToArray();
            }
            StartTimer();
            return GetResultSetFromAllFields(functionData);
        }

        /// <summary>
        /// Extracts the fields relevant for functionData from local cache
        /// </summary>
        /// <param name="functionData"></param>
        /// <returns></returns>
        private IEnumerable<KeyDescriptionTuple> GetResultSetFromAllFields(IFunctionData functionData)
        {
            if (_allFields is not null && (functionData is not null))
            {
                var searchTerm = functionData.CurrentParameterValue as string;
                if (searchTerm is not null)
                {
                    return _allFields.Where(f => f.DisplayName.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase) ||
                    f.Description.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase));
                }
                return _allFields.AsEnumerable();
            }
            return EmptyValueSet;
        }

        private void StartTimer()
        {
#if DEBUG
            Debug.WriteLine("UdFieldsLookupAsyncService.StartTimer");
#endif
            lock (_syncObject)
            {
                if (_cacheExpirationTimer is not null)
                {
                    _cacheExpirationTimer.Stop();
                    _cacheExpirationTimer.Start();
                    return;
                }
                _cacheExpirationTimer = new Timer { Interval = CACHE_EXPIRATION_MS, AutoReset = false };
                // cache timeout handler just clears cache
                _cacheExpirationTimer.Elapsed += (sender, args) =>
                {
                    lock (_syncObject)
                    {
                        _allFields = null;
                        _cacheExpirationTimer = null;
                    }
                };
                _cacheExpirationTimer.Start();
            }
        }
    }
}
