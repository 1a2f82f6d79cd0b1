// Stand-in for the fields server's client library (Talrotro.OfficeTools.DataModel, Talrotro.Util):
// the proxy interface, the build's language and the user's language setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using Talrotro.Api.FieldsProxy;

namespace Talrotro.OfficeTools.DataModel
{
    public interface IFieldsServiceProxy
    {
        IAsyncResult BeginFieldsSearch(FieldsSearchSpecification searchSpecification, AsyncCallback callback, object state);

        IAsyncResult BeginFieldsLookup(FieldLookupSpecification lookupSpecification, AsyncCallback callback, object state);

        /// <summary>
        /// Ends a search or a lookup; a call may be ended more than once.
        /// </summary>
        FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult asyncResult);
    }

    public static class BuildInfoResources
    {
        /// <summary>
        /// The language of this build: English.
        /// </summary>
        public static int LanguageId => 1;
    }

    public static class RegistrySettings
    {
        public static class Language
        {
            /// <summary>
            /// The user's language: the current UI culture here.
            /// </summary>
            public static string Value => CultureInfo.CurrentUICulture.Name;
        }
    }
}

namespace Talrotro.Util
{
    public static class LanguageUtil
    {
        private static readonly Dictionary<string, int> LanguageIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            {"en", 1}, {"de", 2}, {"fr", 3}, {"es", 4}, {"it", 5}, {"ja", 6}, {"zh", 7}
        };

        /// <summary>
        /// The language id of a culture name such as "en-US"; false for a language not listed.
        /// </summary>
        public static bool TryGetTalrotroLanguageId(string languageName, out int languageId)
        {
            languageId = 0;
            return !string.IsNullOrEmpty(languageName) && LanguageIds.TryGetValue(languageName.Split('-')[0], out languageId);
        }
    }
}
