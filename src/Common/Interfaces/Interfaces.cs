using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talrotro.FunctionBuilder.Common.Data;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.Common.Interfaces
{
    /// <summary>
    /// A service that delivers the values of a set asynchronously.
    /// </summary>
    public interface IAsyncService<TIn, TAdditional, TResult>
    {
        IAsyncResult BeginGetValuesOfSet(TIn functionData = default, TAdditional additionalInformation = default);

        TResult EndGetValuesOfSet(IAsyncResult asyncResult);
    }

    /// <summary>
    /// The overrides a service has looked up, kept by "SECURITY.FIELD" keys.
    /// </summary>
    public interface IOverrideCacheService
    {
        bool TryGetOverrideFromCache(string overrideId, out KeyDescriptionTuple kdt);

        IEnumerable<string> GetCacheKeys();

        List<KeyDescriptionTuple> GetCacheEntry(string cacheKey);
    }

    public interface ISearchService
    {
        IEnumerable<KeyDescriptionTuple> GetMatchingEntries(string searchString, int maxResults, Dictionary<string, object> targetedFilter = null);
    }

    /// <summary>
    /// Resolves external value references, such as worksheet cells, to their values.
    /// </summary>
    public interface IExternalValueService
    {
        Task<IEnumerable<ExternalValue>> GetExternalValueAsync(IEnumerable<ExternalValue> externalValues);
    }

    public interface IFieldLookupAsyncService
    {
        IAsyncResult BeginGetField(string searchString, string securityString);

        string EndGetField(IAsyncResult asyncResult);
    }

    public interface IFieldOverridesLookupService
    {
        IEnumerable<string> GetFieldsThatCanHaveOverrides(IEnumerable<string> fields, string securityString);
    }
}
