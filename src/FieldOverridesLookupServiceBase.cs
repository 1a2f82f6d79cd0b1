/*
 * Caches, per security-and-field key, the override fields the fields service reports for each
 * field. ReadValuesOfSetForFields answers from FieldOverrides and, when any key is missing, calls
 * GetMnemonicsAndTheirOverrideMnemonics. That method sends one lookup through _fieldsServiceProxy,
 * blocks up to five seconds, and reads the response items that FieldLookupCallback stored in a
 * per-call AsyncStateInfo under _syncObject. The returned (field mnemonic, override) pairs are
 * merged into the cache, and GetCacheKeys and GetCacheEntry expose it to callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talrotro.Api.FieldsProxy;
using Talrotro.FunctionBuilder.Common.Helpers;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.FunctionBuilder.FieldsService
{
	public class FieldOverridesLookupServiceBase : FieldLookupServiceBase
	{
		protected static readonly KeyDescriptionTuple[] EmptyValueSet = new KeyDescriptionTuple[0];

		/// <summary>
		/// Keys come from GetCacheKey; the case-insensitive comparer also makes differently cased
		/// keys collide.
		/// </summary>
		protected readonly Dictionary<string, List<KeyDescriptionTuple>> FieldOverrides =
			new Dictionary<string, List<KeyDescriptionTuple>>(StringComparer.InvariantCultureIgnoreCase);

		#region IOverrideCacheService

		public IEnumerable<string> GetCacheKeys()
		{
			return FieldOverrides.Keys;
		}

		public List<KeyDescriptionTuple> GetCacheEntry(string cacheKey)
		{
			// The Dictionary indexer throws KeyNotFoundException for a key not in the cache.
			return FieldOverrides[cacheKey];
		}

		#endregion IOverrideCacheService

		protected List<Tuple<string, KeyDescriptionTuple>> GetMnemonicsAndTheirOverrideMnemonics(IEnumerable<string> fields, string securityString)
		{
			var customizationId = YellowKeyHelper.GetYkStringFromTicker(securityString);
			using (var asyncStateInfo = new AsyncStateInfo())
			{
				var queryRequest = new FieldLookupSpecification
				{
					LookupIds = fields.Select(f => new FieldLookupIdentifier {Item = f, ItemElementName = ItemChoiceType.name}).ToArray(),
					Language = BuildInfoResources.LanguageId,
					fieldAttributeMask = new FieldAttributeMask
					{
						mnemonic = true,
						mnemonicSpecified = true,
						returnProperties = true,
						returnPropertiesSpecified = true,
						relationshipMask = new RelationshipMask
						{
							calcrtType = true,
							calcrtTypeSpecified = true,
							description = true,
							descriptionSpecified = true,
							extendedDescription = true,
							extendedDescriptionSpecified = true,
							mnemonic = true,
							mnemonicSpecified = true,
							returnProperties = true,
							returnPropertiesSpecified = true,
							relationshipWindows = new []
							{
								new RelationshipWindow
								{
									// Asks for up to 100 overriding fields per looked-up field,
									// starting at index 0.
									relationshipClass = RelationshipClass.OverriddenBy,
									startIndex = 0,
									startIndexSpecified = true,
									maxResults = 100,
									maxResultsSpecified = true,
								} },
						},
					},
					customizationId = customizationId,
				};

				asyncStateInfo.AsyncResult = _fieldsServiceProxy.BeginFieldsLookup(queryRequest,
					FieldLookupCallback, asyncStateInfo);

				// The boolean from WaitOne is ignored; when the callback has not stored response
				// items by then, null is returned below.
				asyncStateInfo.AsyncResult.AsyncWaitHandle.WaitOne(new TimeSpan(0, 0, 0, 0, 5000));
				lock (_syncObject)
				{
					if (asyncStateInfo.ResponseItems == null)
					{
						return null;
					}

					// Only found responses with the whole chain down to CanBeOverriddenBy present
					// are used, and each overriding field becomes one pair of the looked-up
					// mnemonic and a tuple keyed by the overriding mnemonic.
					return asyncStateInfo.ResponseItems
						.Select(ri => ri.Item).OfType<FieldLookupResponse>()
						.Where(flr => flr.FieldFound && flr.FieldInfo != null && flr.FieldInfo.Identity != null &&
						              flr.FieldInfo.Attributes != null && flr.FieldInfo.Attributes.OverrideInfo != null &&
						              flr.FieldInfo.Attributes.OverrideInfo.CanBeOverriddenBy != null)
						.SelectMany(flr => flr.FieldInfo.Attributes.OverrideInfo.CanBeOverriddenBy, (flr, fo) =>
							new Tuple<string, KeyDescriptionTuple>(flr.FieldInfo.Identity.Mnemonic,
								new KeyDescriptionTuple
								{
									Action = KeyDescriptionActionEnum.Nothing,
									Key = fo.FieldId.Mnemonic,
									DisplayName = fo.FieldId.Mnemonic,
									AltValue = fo.FieldId.Mnemonic,
									Description = fo.FieldId.Definition,
									ExtendedDescription = fo.FieldId.ExtendedDescription,
									FieldDataType = CalcrtTypeConverter.GetFieldDataType(fo.FieldId.CalcrtType),
									IsOverride = true,
									IsNotFilterable = true
								}))
						.Distinct()
						.ToList();
				}
			}
		}

		/// <summary>
		/// Runs when the proxy call completes, taking _syncObject so its write of ResponseItems
		/// does not overlap the read in GetMnemonicsAndTheirOverrideMnemonics; an exception from
		/// EndFieldsLookup is logged and leaves ResponseItems null.
		/// </summary>
		private void FieldLookupCallback(IAsyncResult result)
		{
			try
			{
				lock (_syncObject)
				{
					var asyncStateInfo = result.AsyncState as AsyncStateInfo;
					var lookupResponse = _fieldsServiceProxy.EndFieldsLookup(result);
					if (lookupResponse != null && lookupResponse.ResponseItems != null && asyncStateInfo != null)
					{
						asyncStateInfo.ResponseItems = lookupResponse.ResponseItems;
					}
				}
			}
			catch (Exception e)
			{
				Logger.GetLogger(this).ErrorException("FieldLookUpCallback Exception", e);
			}

		}

		protected IEnumerable<KeyDescriptionTuple> ReadValuesOfSetForFields(IFunctionData functionData, string[] fields,
			string securityString)
		{
			StartService();
			fields = fields.Distinct().ToArray();
			if (_fieldsServiceProxy != null)
			{
				try
				{
					// A lookup is made only if some key is missing, but then every field is sent,
					// cached ones included.
					if (fields.Where(f => !FieldOverrides.ContainsKey(GetCacheKey(securityString, f))).Any())
					{
						var fieldsMnemonics = GetMnemonicsAndTheirOverrideMnemonics(fields, securityString);

						if (fieldsMnemonics != null)
						{
							fieldsMnemonics.ForEach(t =>
							{
								List<KeyDescriptionTuple> cachedOverrides;
								// Pairs are filed under the mnemonic the service returned, not
								// under the requested string.
								var key = GetCacheKey(securityString, t.Item1);
								if (!FieldOverrides.TryGetValue(key, out cachedOverrides))
								{
									cachedOverrides = new List<KeyDescriptionTuple>();
									FieldOverrides.Add(key, cachedOverrides);
								}

								// An override whose Key is already in the list, compared
								// case-sensitively, is not added twice.
								if (cachedOverrides.All(kdt => kdt.Key != t.Item2.Key))
								{
									cachedOverrides.Add(t.Item2);
								}
							});
						}

						// Fields that got no pairs, including every field when the lookup returned
						// null, are cached with an empty list, so later calls for them with this
						// security make no lookup.
						fields.Where(f => !FieldOverrides.ContainsKey(GetCacheKey(securityString, f))).ToList().ForEach(f =>
							FieldOverrides.Add(GetCacheKey(securityString, f),
								new List<KeyDescriptionTuple>()));
					}
					// The query is deferred: FieldOverrides is read when the caller enumerates,
					// outside this try block.
					return fields.Where(f => FieldOverrides.ContainsKey(GetCacheKey(securityString, f))).Select(
						f => FieldOverrides[GetCacheKey(securityString, f)])
						.SelectMany(overrides => overrides).Distinct();
				}
				catch (Exception e)
				{
					Logger.GetLogger(this).ErrorException("FieldOverridesLookupServiceBase Exception", e);
				}
			}
			return EmptyValueSet;
		}

		protected string GetCacheKey(string securityString, string fieldId)
		{
			// Both parts are trimmed, joined by a dot and upper-cased: security " abc " and field
			// "px" give "ABC.PX".
			return string.Format("{0}.{1}", securityString.Trim(), fieldId.Trim()).ToUpper(CultureInfo.InvariantCulture);
		}

		private class AsyncStateInfo : IDisposable
		{
			public ResponseItem[] ResponseItems { get; set; }
			public IAsyncResult AsyncResult { get; set; }

			public void Dispose()
			{
				if (AsyncResult != null)
				{
					AsyncResult.AsyncWaitHandle.Close();
				}
			}
		}
	}
}
