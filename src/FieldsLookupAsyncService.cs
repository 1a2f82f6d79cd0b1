/*
 * Builds the list of candidate fields for a function parameter lookup, using a Begin/End
 * asynchronous pair. BeginGetValuesOfSet picks one source. It returns an empty set when there is
 * no function data. It returns a fixed list from an injected service (bar type, intraday tick,
 * portfolio, BDS or the default cache), wrapped as an already finished result. When the user has
 * typed a search string, it sends a remote search through a lazily created fields service proxy.
 * The security parameter, resolved through an external reference if it is one, steers both the
 * source and the search market. EndGetValuesOfSet returns finished results directly, or waits for
 * the proxy call and maps its response into KeyDescriptionTuple rows.
 */
using Talrotro.Api.FieldsProxy;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Data;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.ExtensionMethods;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Parsers;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// Implements the standard-set provider contract, so callers must pass the IAsyncResult from
    /// BeginGetValuesOfSet unchanged to EndGetValuesOfSet on the same instance.
    /// </summary>
    public class FieldsLookupAsyncService : IStandardSetProviderAsyncService
    {
        /// <summary>
        /// Lock object used only by StartService, so that concurrent first searches create at most
        /// one proxy.
        /// </summary>
        private readonly object _syncObject = new object();
        /// <summary>
        /// One zero-length array is shared by every path that yields no fields.
        /// </summary>
        private static readonly KeyDescriptionTuple[] EmptyValueSet = {};
        /// <summary>
        /// Counts the remaining attempts to create the proxy. Each exception from the factory uses
        /// one, and at zero StartService stops trying, so every later remote search returns an
        /// empty set.
        /// </summary>
        private int _startServiceRetries = 3;
        /// <summary>
        /// Used only in log lines to tell remote searches apart, and raised once per search.
        /// </summary>
        private int _callSequenceNumber = 1;
        private const string SECURITY_PARAMETER_ID = "Security";
        /// <summary>
        /// Longest wait, in milliseconds, that GetServiceCallResults spends on a pending proxy call
        /// before asking it for the response anyway.
        /// </summary>
        private const int ServiceTimeoutInMs = 4000;

        /// <summary>
        /// Volatile so that the unlocked null check in StartService sees a reference that another
        /// thread has fully published.
        /// </summary>
        private volatile IFieldsServiceProxy _fieldsServiceProxy;

        /// <summary>
        /// Properties marked Dependency are filled by the Unity container when it builds this
        /// object, and they stay null until then.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IFbLogger Logger { get; set; }

        /// <summary>
        /// Resolved from the container's registration named "DefaultFieldsService", not from the
        /// default registration.
        /// </summary>
        [Dependency("DefaultFieldsService")]
        public DefaultFieldsService DefaultFieldsService { get; set; }

        [Dependency]
        public PortfolioFieldsService PortfolioFieldsService { get; set; }

        [Dependency]
        public BarTypeFieldsService BarTypeFieldsService { get; set; }

        [Dependency]
        public IntradayTickFieldsService IntradayTickFieldsService { get; set; }

        [Dependency]
        public BDSFunctionFieldsService BDSFunctionFieldsService { get; set; }

        [Dependency]
        public IExternalValueReferenceParser ExternalValueReferenceParser { get; set; }

        [Dependency]
        public IExternalValueService ExternalValueService { get; set; }

        [Dependency]
        public MarketHelper MarketHelper { get; set; }

        /// <summary>
        /// Optional predicate that EndGetValuesOfSet applies to both fixed and remote results, and
        /// a null value means no filtering.
        /// </summary>
        public Predicate<KeyDescriptionTuple> FieldsFilter { get; set; }

        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, Object additionalInformation = null)
        {
            try
            {
                // With no function data, there is no security or search text to work from, so an
                // empty result is returned at once.
                if (functionData == null)
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet);

                List<KeyDescriptionTuple> additionalTuples = null;

                // Additional fields (not in FLDS) for specific functions.
                if (functionData.FunctionMetadata.Id == "BDH")
                {
                    // Parameter ids are matched case-insensitively, and IntrRw is looked at only
                    // when no BarType parameter exists, so BarType wins if both are present.
                    if (functionData.Parameters.Keys.Any(pmd1 =>
                        "BarType".Equals(pmd1.Id, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        additionalTuples = BarTypeFieldsService.GetValuesOfSet().ToList();
                    }
                    else if (functionData.Parameters.Keys.Any(pmd1 =>
                        "IntrRw".Equals(pmd1.Id, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        additionalTuples = IntradayTickFieldsService.GetValuesOfSet().ToList();
                    }
                }

                // Fields lookup is dependent on the Security parameter value
                var securityValue = string.Empty;
                // Unlike the BDH checks, the Security id is matched case-sensitively, and only the
                // first value of that parameter is used.
                var securityParameter = functionData.Parameters.Keys.FirstOrDefault(p => p.Id == SECURITY_PARAMETER_ID);
                if (securityParameter != null && functionData.Parameters.ContainsKey(securityParameter))
                {
                    var parValues = functionData.Parameters[securityParameter].Values.ToList();
                    if(parValues.Any())
                    {
                        securityValue = parValues.First().StringValue;
                        if (!string.IsNullOrWhiteSpace(securityValue) &&
                            ExternalValueReferenceParser.GetIsExternalValueReference(securityValue))
                        {
                            try
                            {
                                // Resolves a security written as an external value reference into
                                // its actual text so that later checks and the market lookup see
                                // the real ticker.
                                var externalValueTask = ExternalValueService.GetExternalValueAsync(
                                    new[] {new ExternalValue {IsValueLiteral = true, TextValue = securityValue}});
                                // Blocks the calling thread for at most 500 ms. On timeout Wait
                                // returns false without throwing, and the unresolved reference
                                // string stays in securityValue.
                                externalValueTask.Wait(500);
                                if (externalValueTask.IsCompleted)
                                {
                                    var extValues = externalValueTask.Result.ToArray();
                                    if (extValues.Any())
                                    {
                                        var extVal = extValues.First().ResolvedValue;
                                        if (!string.IsNullOrWhiteSpace(extVal))
                                        {
                                            DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.BeginGetValuesOfSet got external value '{extVal}' for security '{securityValue}'");
                                            securityValue = extVal;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A faulted lookup throws from Wait or Result and lands here, so
                                // the search continues with the unresolved reference text.
                                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService can't get external value for: " + securityValue, e);
                            }
                        }
                    }
                }
                // Trims the value and compares case-insensitively, so "ABC Client " counts as a
                // portfolio security. The portfolio list then replaces any BDH list chosen above.
                if (!string.IsNullOrWhiteSpace(securityValue) &&
                    (securityValue.Trim().EndsWith("Client", StringComparison.InvariantCultureIgnoreCase) ||
                     securityValue.Trim().EndsWith("Alpha", StringComparison.InvariantCultureIgnoreCase)))
                {
                    additionalTuples = PortfolioFieldsService.GetValuesOfSet().ToList();
                }

                // A current value that is not a string becomes null here, which makes this a
                // drop-down request rather than a search.
                var fieldsSearchString = functionData.CurrentParameterValue as string;
                if (!string.IsNullOrEmpty(fieldsSearchString)) // Search lookup.
                {
                    if (additionalTuples != null) // Special case: Fixed field lookup scenario.
                    {
                        // When a fixed list applies, the typed text filters that list locally
                        // instead of sending a remote search.
                        var rv = additionalTuples.GetMatchingTuplesWithKeyStartPreference(fieldsSearchString).ToList();
                        // Don't include header in filtered lookup.
                        rv.ForEach(kdt => kdt.Header = null);
                        return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                            functionData, rv);
                    }

                    // No fixed list applies, so the typed text goes to the remote fields search,
                    // whose result EndGetValuesOfSet later unpacks.
                    return ReadValuesOfSetForFields(functionData, fieldsSearchString, securityValue);
                }

                if (additionalTuples != null) // Special case: Fixed field drop-down list scenario.
                {
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                        functionData, additionalTuples.AsEnumerable(), null, true);
                }

                // BDS cannot necessarily use the offline FLDS cache
                if (functionData.FunctionMetadata.Id == "BDS")
                {
                    // For BDS the list depends on the resolved security string rather than on the
                    // function data.
                    return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                        functionData, BDSFunctionFieldsService.GetValuesOfSet(securityValue), null, true);
                }

                // Standard set of fields scenario (use local field cache).
                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                    functionData,
                    DefaultFieldsService.GetValuesOfSet(functionData, securityValue),
                    null,
                    true);
            }
            catch (Exception e)
            {
                // Any exception while choosing a source is logged, and the caller still gets a
                // valid empty result to pass to EndGetValuesOfSet.
                Logger.GetLogger(this).ErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService can't get fields", e);
                return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                    functionData, EmptyValueSet);
            }
        }

        /// <summary>
        /// The filter runs lazily through Where, so FieldsFilter is read each time the caller
        /// enumerates the returned sequence, not when this method runs.
        /// </summary>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            if (FieldsFilter != null)
                return GetServiceCallResults(asyncResult).Where(kdt => FieldsFilter(kdt));
            return GetServiceCallResults(asyncResult);
        }

        /// <summary>
        /// Sends one remote fields search and returns the proxy's pending IAsyncResult, or an empty
        /// finished result if the proxy is missing or the request fails.
        /// </summary>
        private IAsyncResult ReadValuesOfSetForFields(IFunctionData functionData, string fieldsSearchString, string securityString)
        {
            // Only leading whitespace is dropped, and trailing spaces are still sent to the
            // service as part of the filter.
            fieldsSearchString = fieldsSearchString.TrimStart();
            DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.ReadValuesOfSetForFields fieldsSearchString={fieldsSearchString} _callSequenceNumber={_callSequenceNumber}");
            Interlocked.Increment(ref _callSequenceNumber);
            // Creates the proxy on first use. If creation fails or the retries are used up, the
            // proxy stays null and the method falls through to the empty result.
            StartService();

            if (_fieldsServiceProxy != null)
            {
                try
                {
                    int talrotroLanguageId;
                    // If the language lookup fails, talrotroLanguageId stays at its default value
                    // of 0 and the search still goes ahead.
                    if (!LanguageUtil.TryGetTalrotroLanguageId(RegistrySettings.Language.Value, out talrotroLanguageId))
                        DebugAndLogInfo($"Could not get talrotroLanguageId for RegistrySettings.Language.Value {RegistrySettings.Language.Value ?? "NULL"}");

                    // The window asks for matches 0 to 19 only, so at most 20 fields come back.
                    // The market is derived from the resolved security string.
                    var requestSpec = new FieldsSearchSpecification()
                    {
                        BaseSearchSpec = new BaseSearchSpecification()
                        {
                            FilterString = fieldsSearchString,
                            Language = talrotroLanguageId,
                            Window = new Window() { Offset = 0, Count = 20 },
                            returnProperties = true,
                            returnPropertiesSpecified = true,
                            Markets = new MarketSpecification[]
                            {
                                new MarketSpecification()
                                {
                                    InclusionRule = IncludeOrExclude.Include,
                                    InclusionRuleSpecified = true,
                                    Market = MarketHelper.GetMarketFromTicker(securityString)
                                }
                            }
                        },
                        calcrtTimeout = 1000,
                        calcrtTimeoutSpecified = true,
                        security = securityString
                    };

                    // Exactly one branch below runs, in this priority: the MARKET_DATA_OVERRIDE
                    // realtime parameter, then the historical function flag, then the reference
                    // flag, then the default branch.
                    if (functionData.FunctionMetadata != null)
                    {
                        var contentFilters = new List<ContentFilter>();
                        if (functionData.CurrentParameter != null &&
                            functionData.CurrentParameter.FbParameterType == FbParameterTypeEnum.StandardSetAndRealtime &&
                            string.Equals(functionData.CurrentParameter.Id, "MARKET_DATA_OVERRIDE",
                                StringComparison.OrdinalIgnoreCase))
                        {
                            contentFilters.Add(ContentFilter.Historical);
                        }
                        else if (functionData.FunctionMetadata.BbFunctionFlags.HasFlag(
                            BbFunctionFlagsEnum.HistoricalFunction))
                        {
                            contentFilters.Add(ContentFilter.Historical);
                        }
                        else if (functionData.FunctionMetadata.BbFunctionFlags.HasFlag(
                            BbFunctionFlagsEnum.ReferenceFunction))
                        {
                            contentFilters.Add(ContentFilter.Reference);
                        }
                        else
                        {
                            // All fields except user-defined field groups ("Favorites" in UI).
                            contentFilters.Add(ContentFilter.Realtime);
                            contentFilters.Add(ContentFilter.Static);
                            contentFilters.Add(ContentFilter.Bulk);

                            // The property filter is set only in the default branch, so historical
                            // and reference searches are sent without it.
                            requestSpec.BaseSearchSpec.PropertyFilter = new FilterGroup()
                            {
                                filters = new PropertyFilter[]
                                {
                                    new PropertyFilter()
                                    {
                                        hasValue = false,
                                        propertyValue = new PropertyValue() {id = "ftype", value = "8"}
                                    }
                                }
                            };
                        }

                        // Inside this block every branch adds at least one filter, so this check
                        // is always true here.
                        if (contentFilters.Count > 0)
                        {
                            requestSpec.BaseSearchSpec.ContentFilter = contentFilters.ToArray();
                        }
                    }

                    DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.ReadValuesOfSetForFields calling _fieldsServiceProxy.BeginFieldsSearch fieldsSearchString={fieldsSearchString}");
                    // Passes functionData as the async state so that GetServiceCallResults can
                    // read the typed text back from AsyncState for exact-match marking.
                    return _fieldsServiceProxy.BeginFieldsSearch(requestSpec, null, functionData);
                }
                catch (Exception e)
                {
                    // After logging, control falls through to the empty finished result, so the
                    // caller never sees this exception.
                    DebugAndLogErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% Exception in ReadValuesOfSetForFields: ",e);
                }
            }

            return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(
                                    functionData, EmptyValueSet);
        }
        
        // Translate service return data into KeyDescriptionTuple objects.
        private IEnumerable<KeyDescriptionTuple> GetServiceCallResults(IAsyncResult result)
        {
            string searchString;
            try
            {
                DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.GetServiceCallResults START _callSequenceNumber={_callSequenceNumber}");
                // Finished results carry the fixed lists or empty sets built in
                // BeginGetValuesOfSet and need no proxy.
                if (result is GenericAsyncResult<IEnumerable<KeyDescriptionTuple>> immediateResult)
                {
                    return immediateResult.Result;
                }

                // The timeout does not cancel anything: EndFieldsLookup is still called below, and
                // an exception it throws is caught by the outer handler.
                if (!result.CompletedSynchronously && !result.IsCompleted)
                    result.AsyncWaitHandle.WaitOne(ServiceTimeoutInMs);

                searchString = null;
                // The state is cast to the concrete FunctionData type. Any other IFunctionData
                // implementation leaves searchString null, so no row is marked as an exact match.
                var fd = result.AsyncState as FunctionData;
                if (fd != null)
                    searchString = fd.CurrentParameterValue as string;

                var response = _fieldsServiceProxy.EndFieldsLookup(result);
                if (response != null && response.ResponseItems != null)
                {
                    // Drops null items, non-search responses and entries without a mnemonic, then
                    // sorts by relevance with unspecified relevance counted as 0.
                    // OrderByDescending is stable, so ties keep the service's order.
                    var returnItems = response.ResponseItems.Where(ri => ri.Item != null)
                                                 .Select(ri => ri.Item)
                                                 .OfType<FieldsSearchResponse>().Where(fsr => fsr.FieldInfo != null)
                                                 .Select(fsr => fsr.FieldInfo)
                                                 .Where(fi => fi.Identity != null && fi.Identity.Mnemonic != null)
                                                 .OrderByDescending(
                                                     fi => fi.RelevanceSpecified ? fi.Relevance : 0d)
                                                 // If we have user-defined fields use different set of properties.
                                                 .Select(fi =>
                                                 {
                                                     var fieldId = fi.Identity.Mnemonic;
                                                     var isUserDefined = false;
                                                     // Format of user-defined: (UD_001)U123456 (fieldId)Udossierid
                                                     if (fieldId != null && fieldId.StartsWith("(UD_") && fieldId.Contains(")U"))
                                                     {
                                                         var idx = fieldId.IndexOf(")U");
                                                         // Requiring an index above 4 rejects "(UD_)U…",
                                                         // which would leave only "UD_" as the id.
                                                         if (idx > 4)
                                                         {
                                                             fieldId = fieldId.Substring(1, idx-1);
                                                             isUserDefined = true;
                                                         }
                                                     }

                                                     // For user-defined fields, the description shows
                                                     // Identity.Id and the extended description shows the
                                                     // raw mnemonic. The exact-match check uses the
                                                     // untrimmed typed text, so a leading space prevents
                                                     // a match.
                                                     return new KeyDescriptionTuple()
                                                     {
                                                         Action = KeyDescriptionActionEnum.DisplaySelectInsert,
                                                         DisplayName = fieldId,
                                                         AltValue = fieldId,
                                                         DataSources = GetDataSources(fi.Attributes?.ApiDatasourceFlags), 
                                                         FieldDataType = GetFieldDataTypeEnum(fi),
                                                         Key = fieldId,
                                                         Description = isUserDefined ?  fi.Identity.Id : fi.Identity.Definition,
                                                         ExtendedDescription =  isUserDefined ? fi.Identity.Mnemonic : fi.ExtendedDescription,
                                                         IsNotFilterable = true,
                                                         IsExactMatch = searchString != null && searchString.Equals(fieldId, StringComparison.InvariantCultureIgnoreCase)
                                                     };
                                                 }).ToList();

                    DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.GetServiceCallResults DONE returnItems.Count={returnItems.Count} _callSequenceNumber={_callSequenceNumber}");
                    return returnItems;
                }
            }
            catch (Exception e)
            {
                DebugAndLogErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% Exception in GetServiceCallResults: ", e);
            }

            DebugAndLogInfo($"%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% FieldsLookupAsyncService.GetServiceCallResults NO RESULTS.");
            // Reached when the response or its item list is null, or after a logged exception.
            return EmptyValueSet;
        }

        /// <summary>
        /// Double-checked lazy creation of the shared proxy, which is safe to call on every search.
        /// </summary>
        private void StartService()
        {
            try
            {
                if (_fieldsServiceProxy == null)
                {
                    lock (_syncObject)
                    {
                        if (_fieldsServiceProxy == null)
                        {
                            // Once the retries reach zero, the factory is no longer called and the
                            // proxy stays null.
                            if (_startServiceRetries > 0)
                                _fieldsServiceProxy = FieldServiceProxyFactory.GetFieldsServiceProxy();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only an exception uses up a retry. A factory that returns null without throwing
                // leaves the count unchanged, so the next search tries again.
                _startServiceRetries--;
                DebugAndLogErrorException("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% Can't start Fields Lookup service: ", e);
            }
        }

        // Helper functions.
        private static IEnumerable<BbApiDataSource> GetDataSources(ApiDatasource[] apiDatasources)
        {
            // Maps each API data source to the local enum by its name, and a name the local enum
            // lacks is skipped. A null array yields an empty list.
            var rv = new List<BbApiDataSource>(); // Unknown is NOT a valid data source!
            if (apiDatasources != null)
            {
                apiDatasources.ForEach(apids =>
                {
                    BbApiDataSource bbApiDataSource;
                    if (Enum.TryParse(apids.ToString(), out bbApiDataSource))
                        rv.Add(bbApiDataSource);
                });
            }
            return rv.AsEnumerable();
        }

        private FieldDataTypeEnum GetFieldDataTypeEnum(FieldsSearchResponseInfo fieldsSearchResponseInfo)
        {
            // Error is the result when attributes or the type flag are missing, for NONE, and for
            // any value not listed below.
            var fieldDataTypeEnum = FieldDataTypeEnum.Error;
            if (fieldsSearchResponseInfo.Attributes != null && fieldsSearchResponseInfo.Attributes.CalcrtTypeSpecified)
            {
                switch (fieldsSearchResponseInfo.Attributes.CalcrtType)
                {
                    case CalcrtType.NONE:
                        break;
                    case CalcrtType.CYCLIC:
                        fieldDataTypeEnum = FieldDataTypeEnum.Cyclic;
                        break;
                    case CalcrtType.BLOTTER:
                        fieldDataTypeEnum = FieldDataTypeEnum.Blotter;
                        break;
                    case CalcrtType.DISSEM:
                        fieldDataTypeEnum = FieldDataTypeEnum.Dissem;
                        break;
                    case CalcrtType.BDP:
                        fieldDataTypeEnum = FieldDataTypeEnum.Bdp;
                        break;
                    case CalcrtType.BSRCHCLS:
                        fieldDataTypeEnum = FieldDataTypeEnum.Bsrchcls;
                        break;
                    case CalcrtType.HIST:
                        fieldDataTypeEnum = FieldDataTypeEnum.Hist;
                        break;
                    case CalcrtType.NUMTICK:
                        fieldDataTypeEnum = FieldDataTypeEnum.Numtick;
                        break;
                    case CalcrtType.EVENT:
                        fieldDataTypeEnum = FieldDataTypeEnum.Event;
                        break;
                    case CalcrtType.OHLC:
                        fieldDataTypeEnum = FieldDataTypeEnum.Ohlc;
                        break;
                    case CalcrtType.BEQSCRN:
                        fieldDataTypeEnum = FieldDataTypeEnum.Beqscrn;
                        break;
                    case CalcrtType.CHAT:
                        fieldDataTypeEnum = FieldDataTypeEnum.Chat;
                        break;
                    case CalcrtType.BEQNTRY:
                        fieldDataTypeEnum = FieldDataTypeEnum.Beqntry;
                        break;
                    case CalcrtType.BEQSHARE:
                        fieldDataTypeEnum = FieldDataTypeEnum.Beqshare;
                        break;
                    case CalcrtType.FUNDFACT:
                        fieldDataTypeEnum = FieldDataTypeEnum.Fundfact;
                        break;
                }
            }
            return fieldDataTypeEnum;
        }

        private bool GetIsRealtime(FieldsSearchResponseInfo fieldsSearchResponseInfo)
        {
            // True only when the attributes exist and their data source flags include Realtime.
            return fieldsSearchResponseInfo.Attributes != null &&
                   fieldsSearchResponseInfo.Attributes.ApiDatasourceFlags != null &&
                   fieldsSearchResponseInfo.Attributes.ApiDatasourceFlags.Contains(ApiDatasource.Realtime);
        }

        private void DebugAndLogInfo(string s)
        {
            // With no logger injected, the message is dropped silently instead of throwing.
            if(Logger != null)
                Logger.GetLogger(this).Info(s);
        }

        private void DebugAndLogErrorException(string s, Exception ex)
        {
            // Same null guard as DebugAndLogInfo, so the catch blocks that use this helper cannot
            // throw because of a missing logger.
            if (Logger != null)
                Logger.GetLogger(this).ErrorException(s, ex);
        }
    }
}
