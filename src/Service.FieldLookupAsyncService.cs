using System;
using System.Linq;
using Talrotro.Api.FieldsProxy;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.Helpers;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.OfficeTools.DataModel;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// Field Lookup Service
    /// </summary>
    public class FieldLookupAsyncService : IFieldLookupAsyncService
    {
        /// <summary>
        /// The service timeout in ms
        /// </summary>
        private const int ServiceTimeoutInMs = 4000;

        /// <summary>
        /// The synchronize object
        /// </summary>
        private readonly object _syncObject = new object();

        /// <summary>
        /// The fields service proxy
        /// </summary>
        private volatile IFieldsServiceProxy _fieldsServiceProxy;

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
        [Dependency("DefaultFieldsService")]
        public DefaultFieldsService DefaultFieldsService { get; set; }

        /// <summary>
        /// Dependency Injection: Unique single instance per standard set provider.
        /// </summary>
        /// <value>The bar type fields service.</value>
        [Dependency]
        public BarTypeFieldsService BarTypeFieldsService { get; set; }

        /// <summary>
        /// Dependency Injection: Unique single instance per standard set provider.
        /// </summary>
        /// <value>The intraday tick fields service.</value>
        [Dependency]
        public IntradayTickFieldsService IntradayTickFieldsService { get; set; }

        /// <summary>
        /// Dependency Injection: Unique single instance per standard set provider.
        /// </summary>
        /// <value>The bdsfunction fields service.</value>
        [Dependency]
        public BDSFunctionFieldsService BDSFunctionFieldsService { get; set; }

        /// <summary>
        /// Gets or sets the fields filter.
        /// </summary>
        /// <value>The fields filter.</value>
        public Predicate<KeyDescriptionTuple> FieldsFilter { get; set; }

        /// <summary>
        /// Begins the get field.
        /// </summary>
        /// <param name="searchString">The search string.</param>
        /// <param name="securityString">The security string.</param>
        /// <returns>An IAsyncResult</returns>
        public IAsyncResult BeginGetField(string searchString, string securityString)
        {
            // Any failure, including a missing proxy, is logged and gives an immediate null
            // result.
            try
            {
                // start fields service 
                this.StartService();

                // search from best match
                FieldsSearchSpecification fieldsSearchSpecification =
                new FieldsSearchSpecification
                {
                    BaseSearchSpec = new BaseSearchSpecification
                    {
                        FilterString = searchString,
                        Language = BuildInfoResources.LanguageId,
                        Window = new Window
                        {
                            Offset = 0,
                            Count = 1,
                        },
                        returnProperties = true,
                        // Only Required when property is set to Optional
                        returnPropertiesSpecified = true,
                        Markets = new MarketSpecification[]
                        {
                            new MarketSpecification
                            {
                                // The market is included, not excluded, so the search is limited
                                // to the market derived from the security.
                                InclusionRule = IncludeOrExclude.Include,
                                InclusionRuleSpecified = true,
                                Market = this.GetMarket(securityString)
                            }
                        }
                    },
                    calcrtTimeout = 1000,
                    calcrtTimeoutSpecified = true,
                    security = securityString,
                };

                // The spec asks for one result (Offset 0, Count 1), so only the best match can
                // come back.
                return _fieldsServiceProxy.BeginFieldsSearch(fieldsSearchSpecification, null, null);
            }
            catch (Exception ex)
            {
                Logger.GetLogger(this).ErrorException("FieldLookupAsyncService BeginGetField can't get field", ex);
                // This result is not a proxy result; EndGetField then fails in EndFieldsLookup,
                // logs the error and returns null.
                return GenericAsyncResult<string>.CreateImmediateResult(null, null);
            }
        }

        /// <summary>
        /// Ends the get field.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>The field mnemonic, or null</returns>
        public string EndGetField(IAsyncResult asyncResult)
        {
            try
            {
                // The wait return value is ignored; after 4000 ms EndFieldsLookup is called
                // whether or not the search completed.
                asyncResult.AsyncWaitHandle.WaitOne(ServiceTimeoutInMs);

                FieldsServiceDesktopResponse responses = _fieldsServiceProxy.EndFieldsLookup(asyncResult);

                // A null response, a null item list or an empty item list all mean no match and
                // give null.
                if (responses == null || 
                    responses.ResponseItems == null || 
                    responses.ResponseItems.Any() == false)
                {
                    return null;
                }

                // Only the first item is read, which matches the Count of 1 in the request.
                ResponseItem responseItem = responses.ResponseItems.First();
                // An item of any other type gives null rather than an exception.
                FieldsSearchResponse fieldsSearchResponse = responseItem.Item as FieldsSearchResponse;

                if (fieldsSearchResponse == null)
                {
                    return null;
                }

                FieldsSearchResponseInfo result = fieldsSearchResponse.FieldInfo;

                // Any missing level of FieldInfo, Identity or Mnemonic gives null.
                if (result == null ||
                    result.Identity == null ||
                    result.Identity.Mnemonic == null)
                {
                    return null;
                }
                else
                {
                    return result.Identity.Mnemonic;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and fall through to the null return below.
                Logger.GetLogger(this).ErrorException("FieldLookupAsyncService EndGetField can't get field", ex);
            }

            return null;
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        private void StartService()
        {
            try
            {
                // Double-checked creation: the volatile field lets the unlocked check see a proxy
                // created on another thread, and the check inside the lock stops two proxies being
                // made.
                if (_fieldsServiceProxy == null)
                {
                    lock (this._syncObject)
                    {
                        if (_fieldsServiceProxy == null)
                        {
                            _fieldsServiceProxy = FieldServiceProxyFactory.GetFieldsServiceProxy();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A creation failure is only reported here, leaving the proxy null; the next
                // BeginGetField then fails and logs its own error.
                DebugAndLogErrorException("Can't start Field Lookup service: ", ex);
            }
        }

        /// <summary>
        /// Gets the market.
        /// </summary>
        /// <param name="securityString">The security string.</param>
        /// <returns>Talrotro.Api.FieldsProxy.Market</returns>
        private Talrotro.Api.FieldsProxy.Market GetMarket(string securityString)
        {
            // Currency is passed as the default market, so a ticker with no recognised market maps
            // to MARKET_FXCURRENCY.
            switch(YellowKeyHelper.GetMarketFromTicker(securityString, MarketEnum.Currency))
            {
                case MarketEnum.Equity:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_EQUITY;

                case MarketEnum.Currency:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_FXCURRENCY;

                case MarketEnum.Fixed:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_BOND;

                case MarketEnum.Mortgage:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_MTGE;

                case MarketEnum.Rate:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_MONEYMARKET;

                case MarketEnum.Commodity:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_COMMODITY;

                case MarketEnum.Muni:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_MUNI;

                case MarketEnum.Pref:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_PFD;

                case MarketEnum.Corp:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_LOC;

                case MarketEnum.Index:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_INDEX;

                case MarketEnum.Comdty:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_OTHER;

                // Any market not listed above also falls back to MARKET_FXCURRENCY.
                default:
                    return Talrotro.Api.FieldsProxy.Market.MARKET_FXCURRENCY;
            }
        }

        /// <summary>
        /// Debugs the and log information.
        /// </summary>
        /// <param name="s">The s.</param>
        private void DebugAndLogInfo(string s)
        {
            if(Logger != null)
            {
                this.Logger.GetLogger(this).Info(s);
            }
        }

        /// <summary>
        /// Debugs the and log error exception.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="ex">The ex.</param>
        private void DebugAndLogErrorException(string s, Exception ex)
        {
            if(Logger != null)
            {
                this.Logger.GetLogger(this).ErrorException(s, ex);
            }
        }
    }
}
