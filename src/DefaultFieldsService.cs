/*
 * Serves the commonly used fields for a security's market from an XML cache file of market fields.
 * The constructor takes the file path. On first use, the path is converted through
 * BlpApiPathConverter and the file is deserialized once under a lock. Later calls filter the
 * cached array by the security's market. When the function has EMRS_Enabled set, they also keep
 * only fields whose data sources include Realtime. Unity must inject MarketHelper before
 * GetValuesOfSet is called with a non-empty security string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Talrotro.FunctionBuilder.Common.Enumerations;
using Talrotro.FunctionBuilder.Common.IO;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Common.Data;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// A container of a list of standard fields for A specific Markets.
    /// </summary>
    public class DefaultFieldsService
    {
        /// <summary>
        /// The path is stored as given. It is neither checked nor read until the first
        /// GetValuesOfSet call.
        /// </summary>
        public DefaultFieldsService(string cacheFilePath)
        {
            this._cacheFilePath = cacheFilePath;
        }

        [Dependency]
        public MarketHelper MarketHelper { get; set; }

        public IEnumerable<KeyDescriptionTuple> GetValuesOfSet(IFunctionData functionData, string securityString)
        {
            MarketEnum market = !string.IsNullOrEmpty(securityString)
                                                 ? MarketHelper.GetMarketEnumFromTicker(securityString)
                                                 : MarketEnum.Equity;
            // This is double-checked locking. The outer test skips the lock once the cache is
            // loaded; the inner test stops two threads that both saw null from each reading the
            // file. If deserialization yields null, the cache stays null and the next call tries
            // again. An exception from reading the file reaches the caller.
            if (this._cache == null)
            {
                lock (this._syncObject)
                {
                    if (this._cache == null)
                    {
                        this._cache = this.GetFieldInfo(BlpApiPathConverter.SharedInstance.ConvertPath(this._cacheFilePath));
                    }
                }
            }
            if (this._cache != null)
            {
                BbFunctionFlagsEnum functionFlags = functionData.FunctionMetadata.BbFunctionFlags;
                // Example: for an Equity security with EMRS_Enabled set, a cached Equity field
                // whose data sources lack Realtime is dropped. Without the flag, the same field is
                // kept.
                var fieldItems = this._cache.Where(fi => fi.Market == market)
                                            .Where(fi => !functionFlags.HasFlag(BbFunctionFlagsEnum.EMRS_Enabled) || fi.DataSources.Contains(BbApiDataSource.Realtime))
                                            .Select(fi => new KeyDescriptionTuple
                                            {
                                                Key = fi.Mnemonic,
                                                Description = fi.Description,
                                                ExtendedDescription = fi.ExtendedDescription,
                                                DataSources = fi.DataSources,
                                                Action=KeyDescriptionActionEnum.TargetEndPoint
                                            }).ToList();
                if (fieldItems.Any())
                {
                    // Only the first item gets the header, so the group label appears once.
                    fieldItems[0].Header = "COMMONLY USED FIELDS";
                }
                return fieldItems;
            }
            // This empty result is reached only when the file produced no array.
            return new KeyDescriptionTuple[] { };
        }

        private BbMarketField[] GetFieldInfo(string cacheFilePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(BbMarketField[]));
            // DTD processing is prohibited and no resolver is set, so the reader loads no external
            // DTDs or entities while parsing the cache file.
            using (var xmlReader = new XmlTextReader(File.OpenRead(cacheFilePath)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
            {
                return xmlSerializer.Deserialize(xmlReader) as BbMarketField[];
            }
        }

        private string _cacheFilePath = null;
        private BbMarketField[] _cache = null;
        private readonly object _syncObject = new object();
    }
}
