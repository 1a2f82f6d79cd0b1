/*
 * Gives the base class's cached override lookup a synchronous form: GetValuesOfSet reads the
 * security and field ids from the function data and turns each override found into a parameter
 * value member, while GetFieldsThatCanHaveOverrides fills the cache for the given fields and keeps
 * those with at least one override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Elements;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.FieldsService
{
	public class FieldOverridesLookupService : FieldOverridesLookupServiceBase, ISetProviderService<string>, IFieldOverridesLookupService
	{
		private const string SECURITY_PARAMETER_ID = "Security";
		private const string FIELD_PARAMETER_ID = "Field";

		/// <summary>
		/// Hides the base array with an empty sequence of the member type that GetValuesOfSet
		/// returns.
		/// </summary>
		private new IEnumerable<IParameterValueMember<string>> EmptyValueSet = new IParameterValueMember<string>[0];

		public IEnumerable<string> GetFieldsThatCanHaveOverrides(IEnumerable<string> fields, string securityString)
		{
			// The result is discarded; the call only fills FieldOverrides, so a field is kept only
			// if its security-and-field entry exists and is non-empty.
			ReadValuesOfSetForFields(null, fields.ToArray(), securityString);
			return fields.Where(f =>
			{
				var cacheKey = GetCacheKey(securityString, f);
				return FieldOverrides.ContainsKey(cacheKey) && FieldOverrides[cacheKey].Any();
			}).ToArray();
		}

		public IEnumerable<IParameterValueMember<string>> GetValuesOfSet(IFunctionData functionData = null)
		{
			if (functionData == null)
				return EmptyValueSet;

			var securityString = string.Empty;

			var securityParameterMetadata = functionData.Parameters.Keys.FirstOrDefault(p => p.Id == SECURITY_PARAMETER_ID);
			if (securityParameterMetadata != null && functionData.Parameters.ContainsKey(securityParameterMetadata))
			{
				var securityParameterDataValues = functionData.Parameters[securityParameterMetadata].Values.ToList();
				if (securityParameterDataValues.Any())
					securityString = securityParameterDataValues.First().StringValue;
			}

			var fieldParameterMetadata = functionData.Parameters.Keys.FirstOrDefault(p => p.Id.StartsWith(FIELD_PARAMETER_ID, StringComparison.InvariantCultureIgnoreCase));
			if (fieldParameterMetadata != null)
			{
				var fields = functionData.Parameters[fieldParameterMetadata].Values.Select(v => v.StringValue).ToArray();
				if (fields.Length > 0)
				{
					// Each override found yields one member carrying it: the override's key as the
					// value and its description.
					return ReadValuesOfSetForFields(functionData, fields, securityString).Select(kdt => new ParameterValueMember<string> { Value = kdt.Key, Description = kdt.Description });
				}
			}

			return EmptyValueSet;
		}
	}
}
