/*
 * Extension helpers: a ForEach over any sequence, a search that ranks KeyDescriptionTuple entries
 * by where the text matches, and a case-insensitive Contains that treats a null text as no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.Common.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        /// <summary>
        /// The tuples whose Key starts with the search text first, then those whose Key or
        /// Description contains it, ignoring case; each once, in list order.
        /// </summary>
        public static IEnumerable<KeyDescriptionTuple> GetMatchingTuplesWithKeyStartPreference(this IEnumerable<KeyDescriptionTuple> tuples, string search)
        {
            // The input is read into a list once, so both filters below walk the same items even
            // when the source is a lazy query.
            var list = tuples.ToList();
            var startMatches = list.Where(kdt => kdt.Key != null && kdt.Key.StartsWith(search, StringComparison.OrdinalIgnoreCase));
            var containMatches = list.Where(kdt => kdt.Key.Contains(search, StringComparison.OrdinalIgnoreCase) ||
                                                   kdt.Description.Contains(search, StringComparison.OrdinalIgnoreCase));
            // Distinct uses the tuples' key equality, which ignores case, so a tuple found by both
            // filters keeps its earlier start-match place. For example, with search "px", PX_LAST
            // comes before LAST_PX, and a second entry keyed "px_last" is dropped.
            return startMatches.Concat(containMatches).Distinct();
        }
    }

    public static class StringExtensions
    {
        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            return text != null && text.IndexOf(value, comparisonType) >= 0;
        }
    }
}
