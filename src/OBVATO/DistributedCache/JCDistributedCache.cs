/*
 * Provides cache-aside lookup. AddOrGetExisting hashes the caller's key, then reads the
 * distributed engine from CacheEngineTools. On a hit it deserializes the bytes with JSON or the
 * supplied serializer. On a miss it runs the factory and stores the serialized result with sliding
 * or absolute expiration. When the local-cache setting is on, the deferred lookup is also held in
 * a MemoryCache for a quarter of the expiration, so callers in the same process share one
 * evaluation.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Caching;

using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.DistributedCache
{
    public class JCDistributedCache : Singleton<JCDistributedCache>
    {
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "<Pending>")]
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        private const string c_UseLocalCacheToo = "JCDistributedCache_UseLocalCacheAlso";

        /// <summary>
        /// Either a RedisCacheWrapper or a MemoryDistributedCache, fixed once in the constructor.
        /// </summary>
        private IDistributedCache m_distributedCache;
        /// <summary>
        /// Stays null unless m_localCacheToo is true, and it is only touched under that flag.
        /// </summary>
        private ObjectCache m_Cache = null;
        private bool m_localCacheToo;
        private Logger m_logger = null;

        /// <summary>
        /// The engine and the local-cache flag are read once here and never change for this
        /// instance.
        /// </summary>
        private JCDistributedCache()
        {
            m_distributedCache = CacheEngineTools.GetCacheEngine();

            m_localCacheToo = ConfigurationManager.AppSettings[c_UseLocalCacheToo].ToBool(false);
            if (m_localCacheToo)
            {
                m_Cache = Initialize();
            }
        }

        /// <summary>
        /// Add or Get an object value
        /// </summary>
        /// <typeparam name="T">Type of the object.</typeparam>
        /// <param name="key">Key identifier</param>
        /// <param name="expiration">Expiration time in seconds</param>
        /// <param name="objectFactory">Delegate method</param>
        /// <returns>Objet em cache</returns>
        public T AddOrGetExisting<T>(string key, double expiration, Func<T> objectFactory, IJCObjectSerializer<T> serializer = null)
        {
            // This overload always uses sliding expiration.
            return AddOrGetExisting(key, expiration, true, objectFactory, serializer);
        }

        public T AddOrGetExisting<T>(string key, double expiration, bool sliding, Func<T> objectFactory, IJCObjectSerializer<T> serializer = null)
        {
            //AddOrGetExisting is modelled on Lazy<T>, which will guarantee that only 1 add attempt is ever used lock free when calling .Value on the response and that the wrapped Func is only ever invoked once per .Value call
            Debug.Assert(!string.IsNullOrEmpty(key), "the key must be defined!");
            // These checks run only in debug builds; release builds pass bad arguments straight
            // through.
            Debug.Assert(expiration > 0, "the expiration time must be greater than 0!");
            Debug.Assert(objectFactory != null, "the objectFactory must be defined!");

            // Nothing in this delegate runs until .Value is read. A default Lazy runs it at most
            // once, even when threads share the same instance through the local cache.
            Lazy<T> lazy = new Lazy<T>(
                () =>
                {
                    // Hashes the key to a fixed 64-character hex string, so any caller key maps to
                    // the same distributed key in every process.
                    string internalKey = GetEncrypted(key);
                    T item = default(T);

                    try
                    {
                        // A null array means a miss; any other array is a stored value.
                        byte[] cachedValue = m_distributedCache.Get(internalKey);
                        if (cachedValue != null)
                        {
                            if (serializer == null)
                            {
                                // The default format is UTF-8 JSON, matching the write path below.
                                // A custom serializer must be passed on reads and writes alike.
                                item = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(cachedValue));
                            }
                            else
                            {
                                item = serializer.DeserializeObject(cachedValue);
                            }
                        }
                        else
                        {
                            item = objectFactory();

                            byte[] value = null;
                            if (serializer == null)
                            {
                                string jsonValue = JsonConvert.SerializeObject(item);
                                value = Encoding.UTF8.GetBytes(jsonValue);
                            }
                            else
                            {
                                value = serializer.SerializeObject(item);
                            }

                            // For example, with expiration 60: sliding drops the entry after 60 s
                            // without access, while absolute drops it 60 s after this write.
                            DistributedCacheEntryOptions opts = new DistributedCacheEntryOptions();
                            if (sliding)
                            {
                                opts.SlidingExpiration = TimeSpan.FromSeconds(expiration);
                            }
                            else
                            {
                                opts.AbsoluteExpiration = DateTimeOffset.UtcNow + TimeSpan.FromSeconds(expiration);
                            }

                            m_distributedCache.Set(internalKey, value, opts);
                        }
                    }
                    catch (RedisCacheWrapperException)
                    {
                        // The cache is unavailable: fall back to the factory
                        if (item == null)
                        {
                            // If Get failed, item is still the default, so the factory supplies
                            // the value. If only Set failed, the factory has already run and item
                            // is kept.
                            item = objectFactory();
                        }
                    }
                    catch (Exception)
                    {
                        // Other failures propagate. A Lazy that throws keeps rethrowing that
                        // exception on later .Value reads.
                        throw;
                    }

                    return item;
                }
            );

            if (m_localCacheToo)
            {
                // The local entry lives for a quarter of the distributed time; for example, 60 s
                // gives 15 s locally.
                var policy = CreateItemPolicy(TimeSpan.FromSeconds(expiration / 4), sliding);

                // AddOrGetExisting returns null when this lazy was newly stored, or the earlier
                // Lazy when one exists. Either way, result ?? lazy picks the shared instance.
                Lazy<T> result = m_Cache.AddOrGetExisting(key, lazy, policy) as Lazy<T>;

                try
                {
                    return (result ?? lazy).Value;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // Dropping the failed Lazy lets the next call build a fresh one instead of
                    // rethrowing the cached exception.
                    m_Cache.Remove(key);
                    throw ex;
                }
            }
            else
            {
                // Without the local cache, each call does its own distributed lookup, and the
                // factory may run in parallel calls.
                return lazy.Value;
            }
        }

        private MemoryCache Initialize()
        {
            return new MemoryCache("JCDistributedCache");
        }

        private CacheItemPolicy CreateItemPolicy(TimeSpan expiration, bool sliding)
        {
            CacheItemPolicy policy = new CacheItemPolicy();
            if (sliding)
                policy.SlidingExpiration = expiration;
            else
                policy.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.Add(expiration));
            return policy;
        }

        private string GetEncrypted(string data)
        {
            StringBuilder list = new StringBuilder();

            //declar the sha class
            using (SHA256CryptoServiceProvider sha = new SHA256CryptoServiceProvider())
            {
                //convert the input text to array of bytes 
                byte[] hashValue = Encoding.UTF8.GetBytes(data);

                //create hashe value from the array
                hashValue = sha.ComputeHash(hashValue);
                // loop the hashs values and format it as Hexa number "x2"
                foreach (byte b in hashValue)
                {
                    // Each of the 32 hash bytes becomes two lowercase hex digits.
                    list.Append(b.ToString("x2").ToLower());
                }
            }

            // return the value of hashcode
            return list.ToString();
        }

        /// <summary>
        /// Creates the logger on first use and reuses it after that.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("JCDistributedCache");
                return m_logger;
            }
        }
    }
}
