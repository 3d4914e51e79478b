using OBVATO.Core.Storage;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Centralized cache for OBVATO DB
    /// Entries expiration is up to each client
    /// </summary>
    public class JCCache : Singleton<JCCache> 
    {
        /// <summary>
        /// The default expiration duration
        /// </summary>
        private static readonly TimeSpan c_DefaultExpiration = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Prefix added to the extra part of a key for read-only contexts, so read-only and
        /// read-write entries stay apart.
        /// </summary>
        public static string c_ReadOnlyAlias = "ro";
        
        /// <summary>
        /// Avoid creating several CacheItemPolicies
        /// </summary>
        private CacheItemPolicy m_DefaultCacheItemPolicy;

        /// <summary>
        /// Manage the caching
        /// </summary>
        private ObjectCache m_Cache;
                

        /// <summary>
        /// Memory cache initialization
        /// </summary>
        private JCCache()
        {
            m_Cache = Initialize();
        }

        /// <summary>
        /// Fetch an entry from the cache or create it if it doesn't have any
        /// </summary>
        /// <example>
        /// JCCache.Instance.AddOrGetExisting("Key", () => { return new List<int>() { 1, 2, 3 } })
        /// </example>
        /// <typeparam name="T">The type to cache</typeparam>
        /// <param name="key">The key used to identify the entry</param>
        /// <param name="expiration">The expiration time</param>
        /// <param name="objectFactory">The object creation delegate</param>
        /// <returns>The entry from the cache</returns>
        public T AddOrGetExisting<T>(string key, double expiration, Func<T> objectFactory)
        {
            // Uses sliding expiration by default.
            return AddOrGetExisting<T>(key, expiration, true, objectFactory);
        }

        /// <summary>
        /// Fetch an entry from the cache or create it if it doesn't have any
        /// </summary>
        /// <example>
        /// JCCache.Instance.AddOrGetExisting("Key", () => { return new List<int>() { 1, 2, 3 } })
        /// </example>
        /// <typeparam name="T">The type to cache</typeparam>
        /// <param name="key">The key used to identify the entry</param>
        /// <param name="expiration">The expiration time</param>
        /// <param name="sliding">True if sliding expiration, false if absolute</param>
        /// <param name="objectFactory">The object creation delegate</param>
        /// <returns>The entry from the cache</returns>
        public T AddOrGetExisting<T>(string key, double expiration, bool sliding, Func<T> objectFactory)
        {
            // The value is wrapped in Lazy so the factory runs only for the entry that actually
            // lands in the cache; a caller that loses the race uses the existing Lazy.
            var policy = GetItemPolicy(TimeSpan.FromSeconds(expiration), sliding);
            var newValueAdd = new Lazy<T>(objectFactory);
            // AddOrGetExisting returns null when the new entry was stored; the as-cast also gives
            // null when the stored object is not a Lazy of this T.
            var existingEntry = m_Cache.AddOrGetExisting(key, newValueAdd, policy) as Lazy<T>;

            try
            {
                return (existingEntry ?? newValueAdd).Value;
            }

            catch (Exception e)
            {
                // A failed factory is removed so the next call retries instead of getting the
                // cached exception from the Lazy.
                m_Cache.Remove(key);
                throw e;
            }
        }

        /// <summary>
        /// Remove an entry from the cache
        /// </summary>
        /// <param name="key">The key of the entry</param>
        public void Remove(string key)
        {
            m_Cache.Remove(key);
        }

        /// <summary>
        /// Create a key identifying an entry in the cache
        /// </summary>
        /// <param name="type">The type of the entry</param>
        /// <param name="identifier">The object identifier</param>
        /// <param name="context">The context of the operation</param>
        /// <param name="extra">An extra element to discriminate the objects</param>
        /// <returns>The cache key for this entry</returns>
        public string ComputeKey(Type type, object identifier, Context context, string extra = "")
        {
            // For example extra "x" becomes "rox" in a read-only context and stays "x" otherwise.
            return ComputeKey(type, identifier, context.Storage, context.IsReadOnly ? c_ReadOnlyAlias + extra : extra);
        }

        /// <summary>
        /// Create a key identifying an entry in the cache
        /// </summary>
        /// <param name="type">The type of the entry</param>
        /// <param name="identifier">The object identifier</param>
        /// <param name="storage">The database where the object is defined</param>
        /// <param name="extra">An extra element to discriminate the objects</param>
        /// <returns>The cache key for this entry</returns>
        public string ComputeKey(Type type, object identifier, DbStorage storage, string extra = "")
        {
            // The key is the joined parts themselves, so that different objects get different keys.
            return type.FullName + "_" + identifier + "_" + storage.ConnectionString + "_" + extra;
        }

        /// <summary>
        /// Create a key identifying an entry in the cache
        /// </summary>
        /// <param name="type">The type of the entry</param>
        /// <param name="identifier">The object identifier</param>
        /// <param name="databaseName">The database where the object is defined</param>
        /// <returns>The cache key for this entry</returns>
        public string ComputeKey(Type type, object identifier, string databaseName)
        {
            // This overload adds no extra or read-only part, so its keys differ from those of the
            // storage overloads for the same object.
            return type.FullName + "_" + identifier + "_" + databaseName;
        }

        /// <summary>
        /// Clear all the items within the cache
        /// </summary>
        public void ClearAll()
        {
            List<string> toRemove = new List<string>();

            // Keys are copied first because the cache is not changed while it is being enumerated.
            foreach (KeyValuePair<string, object> i in m_Cache)
            {
                toRemove.Add(i.Key);
            }
            
            foreach (string i in toRemove)
            {
                m_Cache.Remove(i);
            }

            // A new MemoryCache replaces the old one after it has been emptied; the old instance
            // is not disposed here.
            m_Cache = Initialize();
        }

        /// <summary>
        /// Build or get a cache policy by its expiration and type
        /// </summary>
        /// <param name="expiration">The expiration time</param>
        /// <param name="sliding">True if sliding expiration, false if absolute</param>
        /// <returns>The cache policy</returns>
        private CacheItemPolicy GetItemPolicy(TimeSpan expiration, bool sliding)
        {
            // Only the default 5 seconds with sliding expiration reuses the shared policy; an
            // absolute expiration needs a new policy built from the current time.
            if (expiration == c_DefaultExpiration)
            {
                if (sliding == true)
                {
                    return DefaultCacheItemPolicy;
                }
            }

            return CreateItemPolicy(expiration, sliding);
        }

        /// <summary>
        /// Build a policy using the expiration
        /// </summary>
        /// <param name="expiration">The expiration time</param>
        /// <param name="sliding">True if sliding expiration, false if absolute</param>
        /// <returns>The actual cache policy</returns>
        private CacheItemPolicy CreateItemPolicy(TimeSpan expiration, bool sliding)
        {
            var policy = new CacheItemPolicy();

            if (sliding)
            {
                policy.SlidingExpiration = expiration;
            }
            else
            {
                // An absolute expiration is counted from the moment the policy is built, which
                // happens on each call.
                policy.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.Add(expiration));
            }

            return policy;
        }

        /// <summary>
        /// Create the default cache policy
        /// </summary>
        /// <returns>The default cache policy</returns>
        private CacheItemPolicy DefaultCacheItemPolicy
        {
            get
            {
                if (m_DefaultCacheItemPolicy == null)
                {
                    m_DefaultCacheItemPolicy = CreateItemPolicy(c_DefaultExpiration, true);
                }

                return m_DefaultCacheItemPolicy;
            }
        }

        private MemoryCache Initialize()
        {
            // A null config gives MemoryCache its default memory limits and polling interval.
            return new MemoryCache("JCCache", (NameValueCollection)null);
        }
    }
}
