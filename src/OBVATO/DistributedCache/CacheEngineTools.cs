/*
 * Chooses the byte-array cache engine from application settings. When the connection setting has
 * text, it builds a RedisCacheWrapper; if the setting is blank or building the wrapper throws, it
 * uses an in-process MemoryDistributedCache instead. It can also return the parsed Redis
 * connection string.
 */
using System;
using System.Configuration;

using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;

using StackExchange.Redis;

using OBVATO.Utilities.Logging;

namespace OBVATO.DistributedCache
{
    public static class CacheEngineTools
    {
        /// <summary>
        /// The appSettings key read by both GetCacheEngine and GetRedisCacheConnection, so both
        /// always see the same setting.
        /// </summary>
        private const string c_RedisConnexion = "JCDistributedCache_RedisCacheConnection";

        private static Logger m_logger = null;

        public static IDistributedCache GetCacheEngine()
        {
            IDistributedCache result = null;

            string l_RedisConnection = ConfigurationManager.AppSettings[c_RedisConnexion];

            if (!string.IsNullOrWhiteSpace(l_RedisConnection))
            {
                try
                {
                    result = new RedisCacheWrapper(l_RedisConnection);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            // This also covers a blank setting, where no wrapper was tried, so callers always get
            // a usable engine.
            if (result == null)
            {
                MemoryDistributedCacheOptions memoryCacheOptions = new MemoryDistributedCacheOptions();
                memoryCacheOptions.Clock = new SystemClock();

                result = new MemoryDistributedCache(Options.Create<MemoryDistributedCacheOptions>(memoryCacheOptions));
            }
            return result;
        }

        public static string GetRedisCacheConnection()
        {
            string l_RedisConnection = ConfigurationManager.AppSettings[c_RedisConnexion];
            // Passing true makes Parse ignore options it does not recognise, such as the wrapper's
            // own maxConsecutiveErrors entry.
            ConfigurationOptions l_RedisOptions = ConfigurationOptions.Parse(l_RedisConnection, true);
            // Passing true includes the password in the rebuilt connection string.
            return l_RedisOptions.ToString(true);
        }

        /// <summary>
        /// Creates the logger on first use and reuses it after that.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("CacheEngineTools");
                return m_logger;
            }
        }
    }
}
