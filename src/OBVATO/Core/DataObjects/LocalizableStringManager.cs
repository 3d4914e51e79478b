/*
 * Creates, looks up and caches localizable strings grouped into string lists; each list is
 * identified by a type name and described by a StringListDescriptor. Reads go through
 * GetStringList, which caches each list in JCCache under a key built from the type name, the
 * context and the descriptor's last-modified timestamp. Those timestamps are themselves cached per
 * context, so a list reloads when its key changes or its entry is removed. Creation methods fill
 * in missing language values, add the entry to the list, save the list and then call
 * ResetStringList so later reads reload it.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;

namespace OBVATO.Core.DataObjects
{
    public class LocalizableStringManager : Singleton<LocalizableStringManager>
    {
        #region Members
       /// <summary>
       /// Sliding expiration handed to JCCache for both cached string lists and cached descriptors.
       /// </summary>
       private const double c_CacheSlidingTime = 15;
        /// <summary>
        /// Context slot that holds the per-context map from type name to last-modified timestamp.
        /// </summary>
        private const string c_StringListModifiedOn = "StringListModifiedOn";
        private Logger m_logger;
        #endregion

        #region Construction

        private LocalizableStringManager()
        {
        }
        #endregion

        #region CRUD

        // Create
        public LocalizableString CreateLocalisableString(string stringType, string value, CultureInfo culture, Context context = null, bool isSystem =false, int systemId = 0, int rank = 0)
        {
            var values = new Dictionary<string, string>();
            // With no culture, every key present in a fresh LocalizableString's Values gets the
            // same text. Otherwise only the culture's two-letter code is filled; for example,
            // fr-CA gives the key "fr".
            if (culture == null)
            {
                // Create values for all the supported languages and put them to the same value
                LocalizableString ls = new LocalizableString();
                var keys = ls.Values.Keys.ToArray();  // we can't loop directly on the keys of values because we are going to modify the dictionary
                foreach (var key in keys)
                {
                    values[key] = value;
                }
            }
            else
            {
                values[culture.TwoLetterISOLanguageName] = value;
            }

            return CreateLocalisableString(stringType, values,context,isSystem,systemId,rank);
        }

        /// <summary>
        /// A new entry whose text is given in the current UI culture.
        /// </summary>
        public LocalizableString CreateLocalisableString(string stringType, string value)
        {
            return CreateLocalisableString(stringType, value, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        // Create
        public LocalizableString CreateLocalisableString(string stringType, Dictionary<string,string> values, Context context = null, bool isSystem = false, int systemId = 0, int rank = 0)
        {
            LocalizableString ls = new LocalizableString(isSystem, false);
            LocalizableStringList sl = null;
            // Inside an open storage transaction the list is loaded straight from storage,
            // bypassing the cache; otherwise the cached copy is used.
            if (context != null && context.Storage != null && context.Storage.HasTransaction())
            {
                sl = LoadStringList(stringType, context);
            }
            else
            {
                sl = GetStringList(stringType, context);
            }

            // When no list exists for the type, the new entry is returned without being added to a
            // list or saved.
            if (sl!=null)
            {
                // Non-system callers cannot add to a list whose descriptor is system-only; they
                // get null instead.
                if (!isSystem && sl.Descriptor.IsSystemOnly)
                {
                    // returning a localisable string that's not in any list
                    return null;
                }

                // The code is designed to make sure that the resulting ls.Values dictionary has all the supported languages 
                // for the strings that have at least one value
                foreach (var item in values)
                {
                    string v = "";
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        v = item.Value;
                    }
                    else
                    {
                        // An empty value borrows the first non-empty value in the input, so {fr:
                        // "Chaise", en: ""} stores "Chaise" under both keys. If every value is
                        // empty, each key gets an empty string.
                        var firstKeyValuePair = values.FirstOrDefault(x => !string.IsNullOrEmpty(x.Value));
                        if (!string.IsNullOrEmpty(firstKeyValuePair.Value))
                        {
                            v = firstKeyValuePair.Value;
                        }
                    }
                    ls.Values[item.Key] = v;
                }

                sl.Add(ls);
                // SystemId is recorded only for system entries, while the rank is set on every
                // entry before the list is saved.
                if (ls.IsSystem)
                {
                    ls.SystemId = systemId;
                }
                ls.Rank = rank;
                sl.Save();

                // Drops the cached list so the next GetStringList reloads it with the new entry.
                ResetStringList(stringType, context);
            }

            return ls;
        }
        
        public List<LocalizableString> CreateMultiLocalisableString(string stringType, List<string> stringValues, Context context = null)
        {
            // Adds one entry per input string, writing the same text under "fr" and "en", and
            // saves the list once for the whole batch. The list is always loaded fresh from
            // storage, and an unknown type yields an empty result list.
            List<LocalizableString> localstringlist = new List<LocalizableString>();
            LocalizableStringList sl = LoadStringList(stringType, context);
            if (sl != null)
            {
                foreach (string stringValue in stringValues)
                {
                    LocalizableString localizableString = new LocalizableString(false, false);
                    Dictionary<string, string> values = new Dictionary<string, string> { { "fr", stringValue }, { "en", stringValue } };

                    // loop on the supported language
                    foreach (KeyValuePair<string, string> kvp in values)
                    {
                        // Both keys hold the same input string, so an empty input leaves both
                        // languages empty.
                        string value = "";
                        if (!string.IsNullOrEmpty(kvp.Value))
                        {
                            // we already have a value for this language
                            value = kvp.Value;
                        }
                        else
                        {
                            // grab the first non empty value present in the dictionary
                            KeyValuePair<string, string> firstKeyValuePair = values.FirstOrDefault(x => !string.IsNullOrEmpty(x.Value));
                            if (!string.IsNullOrEmpty(firstKeyValuePair.Value))
                            {
                                value = firstKeyValuePair.Value;
                            }
                        }

                        localizableString.Values[kvp.Key] = value;
                    }

                    sl.Add(localizableString);
                    localstringlist.Add(localizableString);
                }

                sl.Save();

                ResetStringList(stringType, context);
            }
            return localstringlist;
        }

        // Create
        public LocalizableString CreateLocalisableString(string stringType, ResourceManager resourceManager, string stringKey, Context context, bool isSystem, int systemId, params object[] parameters)
        {
            // Looks up the resource key in each language key of a fresh LocalizableString,
            // skipping "sys". Each such key must be a valid culture name for CultureInfo. When
            // parameters are given, they are applied with string.Format separately for each
            // language.
            var values = new Dictionary<string, string>();
            LocalizableString ls = new LocalizableString();
            var keys = ls.Values.Keys.ToArray();  // we can't loop directly on the keys of values because we are going to modify the dictionary
            foreach (var key in keys)
            {
                if (key != "sys")
                {
                    CultureInfo culture = new CultureInfo(key);
                    string value =  resourceManager.GetString(stringKey, culture);
                    if (parameters.Length == 0)
                    {
                        values[key] = value;
                    }
                    else
                    {
                        values[key] = string.Format(value, parameters);
                    }
                }
            }

            // The rank is left at its default of 0 here.
            return CreateLocalisableString(stringType, values, context, isSystem, systemId);
        }


        // Create
        public LocalizableString GetOrCreateLS(string stringType, string french, string english, Context context=null, bool isSystem = false, int systemId = 0, bool matchBoth = false, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            LocalizableStringList sl = GetStringList(stringType, context);
            // Matches an existing entry through IsEqual with the given comparison, which ignores
            // case by default. A new entry is created and saved only when none matches.
            LocalizableString ls = sl.FirstOrDefault(x => x.IsEqual(french, english, matchBoth, comparison));
            if (ls == null)
            {
                ls = CreateLS(stringType, french, english, context, isSystem, systemId);
            }
            return ls;
        }

        // Create
        public LocalizableString GetOrCreateLS(string stringType, Dictionary<string,string> values, Context context = null, bool isSystem = false, int systemId = 0, bool matchBoth = false, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase,bool useSystemValue=false)
        {
            LocalizableStringList sl = GetStringList(stringType, context);
            // The dictionary must hold "sys" when useSystemValue is set, or both "fr" and "en"
            // otherwise, or the indexer throws. The system match always ignores case, whatever
            // comparison is passed.
            LocalizableString ls = sl.FirstOrDefault(x => useSystemValue ? x.IsEqualSystem(values["sys"], StringComparison.InvariantCultureIgnoreCase) : x.IsEqual(values["fr"], values["en"], matchBoth, comparison));
            if (ls == null)
            {
                ls = CreateLocalisableString(stringType, values, context, isSystem, systemId);
            }
            return ls;
        }

        // Create
        public LocalizableString CreateLS(string stringType, string french, string english, Context context = null, bool isSystem=false, int systemId = 0)
        {
            // If both texts are empty the result is null; if one is empty it copies the other. For
            // example, french "" and english "Chair" stores "Chair" under fr, en and sys, since
            // sys always takes the English text.
            if (string.IsNullOrEmpty(french) && string.IsNullOrEmpty(english))
            {
                return null;
            }

            if (string.IsNullOrEmpty(french))
            {
                french = english;
            }

            if (string.IsNullOrEmpty(english))
            {
                english = french;
            }

            // Add the missing languages
            var values = new Dictionary<string, string> { { "fr", french }, { "en", english }, { "sys", english } };

            return CreateLocalisableString(stringType, values, context, isSystem, systemId);
        }

        // Get
        public LocalizableString GetLocalizableString(string stringType, int id, Context context =null, bool useSystemId =false)
        {
            LocalizableString localizableString = null;
            LocalizableStringList sl = GetStringList(stringType, context);
            if (sl!=null)
            {
                // Looks the entry up by Id, or by SystemId when useSystemId is set.
                localizableString = sl.GetLocalizableString(id, useSystemId, true);
            }
            else if (!context.IsImportOrMigration()) // hide "LocalizableStringList 't_product_family' not found" after an import or a migration
            {
                Log.Warn($"StringList: {stringType} not found");
            }

            return localizableString;
        }

        public LocalizableString GetSubLocalizableString(string parentStringType, int parentId, int id, Context context = null)
        {
            LocalizableStringList sl = GetStringList(parentStringType, context);
            if (sl != null)
            {
                // The parent entry names the type of its child list, and the id is then looked up
                // in that child list.
                string subListTypename = sl.GetSubTypename(parentId);
                return GetLocalizableString(subListTypename, id, context);
            }

            return null;
        }

        public LocalizableString GetLocalizableString(string stringType, string value, CultureInfo culture, Context context=null)
        {
            LocalizableString localizableString = null;
            LocalizableStringList sl = GetStringList(stringType,context);
            if (sl != null)
            {
                // Matches the value only in the culture's two-letter language, for example "en"
                // for en-GB.
                localizableString = sl.GetLocalizableString(value, culture.TwoLetterISOLanguageName);
            }

            return localizableString;
        }

        public LocalizableString GetLocalizableString(string stringType, string value, Context context = null)
        {
            LocalizableString localizableString = null;
            LocalizableStringList sl = GetStringList(stringType, context);
            if (sl != null)
            {
                // Returns the first entry whose ContainsValue accepts the value; no language is
                // given.
                localizableString = sl.FirstOrDefault(x => x.ContainsValue(value, false));
            }
            return localizableString;
        }

        public int GetLocalizableStringId(string stringType, string value, Context context = null)
        {
            // Returns 0 when no entry matches, so 0 also means not found.
            LocalizableString ls = GetLocalizableString(stringType, value, context);
            if (ls == null)
            {
                return 0;
            }
            else
            {
                return ls.Id;
            }
        }

        public int GetLocalizableStringSystemId(string stringType, string value, Context context = null)
        {
            // Same lookup as GetLocalizableStringId, but returns SystemId instead, again 0 when
            // nothing matches.
            LocalizableString ls = GetLocalizableString(stringType, value, context);
            if (ls == null)
            {
                return 0;
            }
            else
            {
                return ls.SystemId;
            }
        }
        public LocalizableString GetSubLocalizableString(string parentStringType, string parentValue,
            string value, CultureInfo culture, Context context = null, bool addIfNotExists = false)
        {
            LocalizableStringList parentList = GetStringList(parentStringType, context);
            // The parent is found by its text in the given culture, and the child value is matched
            // in the same culture.
            LocalizableString parentLocalizableString = GetLocalizableString(parentStringType, parentValue, culture, context);
            if (parentList != null && parentLocalizableString != null)
            {
                string subListTypename = parentList.GetSubTypename(parentLocalizableString.Id);
                return GetLocalizableString(subListTypename, value, culture, context);
            }

            return null;
        }

        // Get a localized text for a string list
        public string GetText(string stringType, int stringId, Context context = null)
        {
            string result = string.Empty;
            LocalizableString localizableString = GetLocalizableString(stringType, stringId, context);
            if (localizableString != null)
            {
                // The language comes from the given context, or from the current context when none
                // is passed; a missing entry yields an empty string.
                result = localizableString[(context ?? Contexts.Instance.CurrentContext).Culture.TwoLetterISOLanguageName];
            }

            return result;
        }

        // Get a localized text for a string list with explicit language parameter
        public string GetText(string stringType, int stringId, string language, Context context = null)
        {
            string result = string.Empty;
            LocalizableString localizableString = GetLocalizableString(stringType, stringId, context);
            if (localizableString != null)
            {
                // The given language key is used directly instead of the context's culture.
                result = localizableString[language];
            }

            return result;
        }

        public LocalizableStringList GetStringList(string stringType, Context context = null)
        {
            context = context ?? Contexts.Instance.CurrentContext;
            // The timestamp is part of the key. Once the per-context timestamps are refreshed
            // after a descriptor change, the new key misses and the list is reloaded. The loader
            // runs only on a cache miss.
            string key = JCCache.Instance.ComputeKey(typeof(LocalizableStringList), stringType, context, GetLastModifiedTimestamp( stringType,context));
            return JCCache.Instance.AddOrGetExisting<LocalizableStringList>(key, c_CacheSlidingTime, () =>
            {
                return LoadStringList(stringType, context);
            }
            );
        }

        public LocalizableStringList GetSubStringList(string parentStringType, int parentStringId, Context context = null)
        {
            LocalizableStringList parentList = GetStringList(parentStringType, context);
            if (parentList != null)
            {
                string subListTypename = parentList.GetSubTypename(parentStringId);
                return GetStringList(subListTypename, context);
            }

            return null;
        }


        public StringListDescriptor GetStringListDescriptor(string stringType, Context context = null)
        {
            // Descriptors are keyed without a timestamp, so a cached descriptor lives until it
            // expires or is removed.
            string key = JCCache.Instance.ComputeKey(typeof(StringListDescriptor), stringType, context ?? Contexts.Instance.CurrentContext, "");
            return JCCache.Instance.AddOrGetExisting<StringListDescriptor>(key, c_CacheSlidingTime, () =>
            {
                return LoadStringListDescriptor(stringType,context);
            }
            );
        }

        public LocalizableString Clone(string stringType, LocalizableString original, Context context = null)
        {
            // The copy is a new non-system entry holding the same language values. It is returned
            // even when the list is missing, in which case it is neither added nor saved.
            LocalizableString clone = new LocalizableString(false, false);
            LocalizableStringList sl = GetStringList(stringType,context);
            if (sl!=null)
            {
                foreach (var value in original.Values)
                {
                    clone.Values[value.Key] = value.Value;
                }

                sl.Add(clone);
                sl.Save();
            }

            return clone;
        }

        // Load all known stringlist at once.
        public void LoadAllStringList(Context context)
        {
            // Reads every constant field of ListTypeNames by reflection and uses its value as a
            // type name, filling the cache ahead of use.
            foreach (var fieldinfo in typeof(ListTypeNames).GetFields())
            {
                if (fieldinfo.IsLiteral)
                {
                    object fieldVal = fieldinfo.GetValue(null);
                    if (fieldVal != null)
                    {
                        GetStringList(fieldVal.ToString(), context);
                    }
                }
            }
        }

        public IEnumerable<LocalizableStringList> GetAllStringList(Context context)
        {
            List<LocalizableStringList> localizableStringLists = new List<LocalizableStringList>();
            List<System.Reflection.FieldInfo> fields = new List<System.Reflection.FieldInfo>();
            fields.AddRange(typeof(ListTypeNames).GetFields());
            // Unlike LoadAllStringList, this also covers the constants of CorpoListTypes and
            // returns whatever GetStringList gives for each.
            fields.AddRange(typeof(CorpoListTypes).GetFields());
            
            foreach (var fieldinfo in fields)
            {
                if (fieldinfo.IsLiteral)
                {
                    object fieldVal = fieldinfo.GetValue(null);
                    if (fieldVal != null)
                    {
                        localizableStringLists.Add( GetStringList(fieldVal.ToString(), context));
                    }
                }
            }

            return localizableStringLists;
        }

        public void ResetStringList(string stringType, Context context = null)
        {
            context = context ?? Contexts.Instance.CurrentContext;
            // Removes both the normal entry and its read-only alias variant, each built from the
            // context's storage and the current timestamp for the type.
            string cacheKey = JCCache.Instance.ComputeKey(typeof(LocalizableStringList), stringType, context.Storage, GetLastModifiedTimestamp(stringType, context));
            JCCache.Instance.Remove(cacheKey);
            string readOnlyKey = JCCache.Instance.ComputeKey(typeof(LocalizableStringList), stringType, context.Storage, JCCache.c_ReadOnlyAlias + GetLastModifiedTimestamp(stringType, context));
            JCCache.Instance.Remove(readOnlyKey);
        }

        /// <summary>
        /// Clears the "last modification date" cache used for string list in this context.
        /// </summary>
        /// <param name="context"></param>
        public void ResetStringListModifiedOn(Context context)
        {
            if (context!=null)
            {
                // With the slot empty, the next GetLastModifiedTimestamp reloads every
                // descriptor's ModifiedOn.
                context[c_StringListModifiedOn] = null;
            }
        }

        private LocalizableStringList LoadStringList(string stringType, Context context)
        {
            // The descriptor comes from the cache; a type with no descriptor yields no list.
            StringListDescriptor descriptor = GetStringListDescriptor(stringType, context);
            if (descriptor == null)
                return null;

            LocalizableStringList sl = new LocalizableStringList(descriptor, context);
            sl.Load(LocalizableStringList.LoadOption.Both);
            return sl;
        }

        private StringListDescriptor LoadStringListDescriptor(string typeName, Context context)
        {
            StringListDescriptors descriptorList = new StringListDescriptors(context);
            // Loads all descriptors for the context and picks the one with the matching TypeName;
            // a failed load or no match gives null.
            if (descriptorList.Load(LocalizableStringList.LoadOption.Both) == Status.Success)
            {
                return descriptorList.FirstOrDefault(x => x.TypeName == typeName);
            }

            return null;
        }



        private string GetLastModifiedTimestamp(string typeName, Context context)
        {
            string result = null;
            // The map is built once per context: all descriptors are loaded in ModifiedOn-only
            // mode, and each type name maps to its ModifiedOn formatted as text. A missing
            // ModifiedOn formats DateTime.MinValue.
            var cachedList = context[c_StringListModifiedOn].CastTo<Dictionary<string, string>>();
            if (cachedList == null)
            {
                cachedList = new Dictionary<string, string>();
                StringListDescriptors descriptorList = new StringListDescriptors(context);
                descriptorList.Load(LocalizableStringList.LoadOption.Both, true);
                foreach (var descr in descriptorList)
                {
                    cachedList[descr.TypeName] = descr.ModifiedOn.GetValueOrDefault().ToString("yyyyMMddhhmmss");
                }
                context[c_StringListModifiedOn] = cachedList;
            }
            cachedList.TryGetValue(typeName, out result);
            // Unknown type names yield an empty string, so their cache key carries no timestamp.
            return result ?? string.Empty;
        }

        #endregion

        #region Private

        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LocalizableStringManager");

                return m_logger;
            }
        }
        #endregion
    }
}
