/*
 * Runs the base class's cached override lookup behind a Begin/End asynchronous pair.
 * BeginGetValuesOfSet reads a security string and field ids from the function data's parameters,
 * may replace or append one field from a tuple, upper-cases the fields and starts the lookup
 * through a delegate's BeginInvoke. When there is nothing to look up, it returns an already
 * completed empty result instead. The worker stores its array in an AsyncStateInfo that also
 * travels as the call's AsyncState, and EndGetValuesOfSet finds it there, waits up to five seconds
 * and returns it. TryGetOverrideFromCache searches the shared cache without making any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.FieldsService
{
	public class FieldOverridesLookupAsyncService : FieldOverridesLookupServiceBase, IStandardSetProviderAsyncService, IOverrideCacheService
	{
		private const string SECURITY_PARAMETER_ID = "Security";
		/// <summary>
		/// Matched as a case-insensitive prefix of the parameter id, while SECURITY_PARAMETER_ID
		/// must equal the id exactly.
		/// </summary>
		private const string FIELD_PARAMETER_ID = "Field";

		private const int WaitForResultsTimeoutInMs = 5000;

		/// <summary>
		/// Carries the worker's output back to the caller: GetResults sets Results and
		/// GetServiceCallResults reads it; Dispose closes the delegate call's wait handle.
		/// </summary>
		private class AsyncStateInfo : IDisposable
		{
			public IAsyncResult AsyncResult { get; set; }
			public KeyDescriptionTuple[] Results { get; set; }

			public void Dispose()
			{
				if (AsyncResult != null)
				{
					AsyncResult.AsyncWaitHandle.Close();
				}
			}
		}

		public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = null)
		{
			if (functionData == null)
				return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(null, EmptyValueSet, null, false);

			var securityString = string.Empty;

			var securityParameterMetadata =
				functionData.Parameters.Keys.FirstOrDefault(p => p.Id == SECURITY_PARAMETER_ID);
			if (securityParameterMetadata != null && functionData.Parameters.ContainsKey(securityParameterMetadata))
			{
				var securityParameterDataValues =
					functionData.Parameters[securityParameterMetadata].Values.ToList();
				if (securityParameterDataValues.Any())
				{
					var securityValueData = securityParameterDataValues.First();
					// The first external value is preferred; StringValue is used only when
					// ExternalValue is empty.
					securityString = securityValueData.ExternalValue.Any()
						? securityValueData.ExternalValue.First()
						: securityValueData.StringValue;
				}
			}

			var fieldParameterMetadata =
				functionData.Parameters.Keys.FirstOrDefault(
					p => p.Id.StartsWith(FIELD_PARAMETER_ID, StringComparison.InvariantCultureIgnoreCase));
			if (fieldParameterMetadata != null)
			{
				var fields =
					functionData.Parameters[fieldParameterMetadata].Values.SelectMany(v => v.ExternalValue).ToList();

				// Item1 is an index into fields and Item2 the field to put there: with fields [A,
				// B], (1, C) gives [A, C] and (5, C) gives [A, B, C].
				var pairTuple = additionalInformation as Tuple<int, string>;
				if (pairTuple != null)
				{
					if (fields.Count > pairTuple.Item1)
					{
						fields[pairTuple.Item1] = pairTuple.Item2;
					}
					else
					{
						fields.Add(pairTuple.Item2);
					}
				}

				if (fields.Count > 0)
				{
					// Get overrides - async
					fields = fields.Select(f => f.ToUpper()).ToList();
					return ReadValuesOfSetForFieldsAsync(functionData, fields.ToArray(), securityString);
				}
			}
			
			return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, EmptyValueSet, null, false);
		}

		public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
		{
			return GetServiceCallResults(asyncResult);
		}

		private IAsyncResult ReadValuesOfSetForFieldsAsync(IFunctionData functionData, string[] fields, string securityString)
		{
			Action<IFunctionData, string[], string, AsyncStateInfo> action = this.GetResults;

			var asyncStateInfo = new AsyncStateInfo();
			// The state object goes both as GetResults' argument, so the worker can fill Results,
			// and as AsyncState, so GetServiceCallResults can recover it; the completion callback
			// does nothing.
			asyncStateInfo.AsyncResult = action.BeginInvoke(functionData, fields, securityString, asyncStateInfo,
				o =>
				{
				}, asyncStateInfo);

			return asyncStateInfo.AsyncResult;
		}

		private void GetResults(IFunctionData functionData, string[] fields, string securityString,
			AsyncStateInfo asyncStateInfo)
		{
			// ToArray runs the deferred lookup query here on the worker thread instead of when the
			// caller enumerates.
			asyncStateInfo.Results = ReadValuesOfSetForFields(functionData, fields, securityString).ToArray();
		}

		/// <summary>
		/// EndInvoke rethrows an exception raised in GetResults; it is logged here and
		/// EmptyValueSet is returned.
		/// </summary>
		private IEnumerable<KeyDescriptionTuple> GetServiceCallResults(IAsyncResult result)
		{
			try
			{
				var asyncStateInfo = result.AsyncState as AsyncStateInfo;
				if (asyncStateInfo != null)
				{
					// After the five-second wait, a call still running leaves Results null, and
					// the caller gets an empty array rather than an error. A finished call is
					// ended and its state released.
					if (asyncStateInfo.AsyncResult.AsyncWaitHandle.WaitOne(WaitForResultsTimeoutInMs))
					{
						((Action<IFunctionData, string[], string, AsyncStateInfo>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
						asyncStateInfo.Dispose();
					}

					if(asyncStateInfo.Results != null)
                    {
						return asyncStateInfo.Results;
					}
				}
				return EmptyValueSet;
			}
			catch (Exception e)
			{
				Logger.GetLogger(this).ErrorException("GetServiceCallResults Exception", e);
			}
			return EmptyValueSet;
		}

		public bool TryGetOverrideFromCache(string overrideId, out KeyDescriptionTuple kdt)
		{
			// Searches every security's list and returns the first entry, in dictionary order,
			// whose Key equals overrideId with case-sensitive comparison; kdt is null when none
			// matches.
			kdt = FieldOverrides.Values.SelectMany(listofkdts => listofkdts)
				.FirstOrDefault(cachedkdt => cachedkdt.Key == overrideId);
			return kdt != null;
		}
	}
}
