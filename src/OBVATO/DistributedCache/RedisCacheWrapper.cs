using System;
using System.Threading;
using System.Threading.Tasks;
using System.Data.Common;

using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;

using StackExchange.Redis;

using OBVATO.Utilities.Logging;

namespace OBVATO.DistributedCache
{
    /// <summary>
    /// Wrapper for RedisCache
    /// Will catch Redis exceptions and use a fallback memory distributed cache during outages
    /// Implements a small CircuitBreaker pattern before switching back to Redis
    /// </summary>
    public class RedisCacheWrapper : IDistributedCache, IDisposable
    {
        /// <summary>
        /// Used when the connection string has no maxConsecutiveErrors entry or its value does not
        /// parse as an int.
        /// </summary>
        private const int c_DefaultMaxConsecutiveErrors = 20;
        // Check every minutes
        private const int c_RedisCheckIntervals = 60000;
        // Maximum allowed consecutive errors
        private const string c_MaxConsecutiveErrorsOptionKey = "maxConsecutiveErrors";

        private RedisCache m_RedisCache;
        private MemoryDistributedCache m_MemoryDistributedCache;

        private IDistributedCache m_DistrubutedCache;
        /// <summary>
        /// Count of consecutive failures across all operations; any success resets it to zero, so
        /// only an unbroken run trips the switch.
        /// </summary>
        private int m_NumberError;

        private int m_MaxConsecutiveErrors = c_DefaultMaxConsecutiveErrors;
        
        /// <summary>
        /// Disposed indicator
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Verify if Redis is up again
        /// </summary>
        private Timer m_CheckTimer;

        private Logger m_logger = null;
        
        public RedisCacheWrapper(string redisCacheConnection)
        {
            if (!string.IsNullOrWhiteSpace(redisCacheConnection))
            {
                try
                {
                    // Parsing first means a malformed connection string throws here and leaves the
                    // wrapper on the memory cache from the start.
                    ConfigurationOptions l_RedisOptions = ConfigurationOptions.Parse(redisCacheConnection, true);
                    SetMaximumConsecutiveErrors(redisCacheConnection);

                    IOptions<RedisCacheOptions> opts = Options.Create<RedisCacheOptions>(new RedisCacheOptions
                    {
                        ConfigurationOptions = l_RedisOptions
                    });

                    // RedisCache connects lazily, so an unreachable server is not detected here
                    // but on the first operation.
                    m_RedisCache = new RedisCache(opts);

                    m_DistrubutedCache = m_RedisCache;
                }
                catch (Exception e)
                {
                    m_RedisCache = null;
                    m_DistrubutedCache = null;

                    Log.Error(e.Message);
                }
            }

            // Could not connect to RedisCache
            // or
            // RedisCache is dead
            if (m_DistrubutedCache == null)
            {
                // In this state m_RedisCache is null, so the check timer never starts and the
                // wrapper stays on memory for its whole life.
                UseMemoryDistributedCache();
            }
        }

        /// <summary>
        /// Dispose the timer object
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }

            m_Disposed = true;

            // The timer goes first so its callback cannot touch the Redis cache once that is
            // disposed.
            m_CheckTimer?.Dispose();

            m_RedisCache?.Dispose();
        }

        /// <summary>
        /// Gets the specified key from the underlying cache.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <returns>The object of the key if found, otherwise null.</returns>
        public byte[] Get(string key)
        {
            try
            {
                var data = m_DistrubutedCache.Get(key);
                Interlocked.Exchange(ref m_NumberError, 0);
                return data;
            }
            catch (Exception e)
            {
                HandleConnectionError(e);
                // Callers see RedisCacheWrapperException for any failure, including failures from
                // the memory cache once switched over.
                throw new RedisCacheWrapperException(e);
            }
        }

        /// <summary>
        /// Gets the specified key from the underlying cache asynchronously.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="token">The async token.</param>
        /// <returns>The object of the key if found, otherwise null.</returns>
        public async Task<byte[]> GetAsync(string key, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var data = await m_DistrubutedCache.GetAsync(key, token);
                Interlocked.Exchange(ref m_NumberError, 0);
                return data;
            }
            catch (Exception ex)
            {
                HandleConnectionError(ex);
                throw new RedisCacheWrapperException(ex);
            }
        }

        /// <summary>
        /// Refresh a specific object value.
        /// Refreshing an object value will update the expiriation of the cached objects by resetting its inactivity time span
        /// </summary>
        /// <param name="key">keystore to reference object</param>
        public void Refresh(string key)
        {
            try
            {
                m_DistrubutedCache.Refresh(key);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception e)
            {
                HandleConnectionError(e);
                throw new RedisCacheWrapperException(e);
            }
        }

        /// <summary>
        /// Refreshes a specific object value using a cancellation token.
        /// Refreshing an object value will update the expiriation of the cached objects by resetting its inactivity time span
        /// </summary>
        /// <param name="key">keystore to reference object</param>
        /// <param name="token">The async token.</param>
        /// <returns></returns>
        public async Task RefreshAsync(string key, CancellationToken token = default(CancellationToken))
        {
            try
            {
                await m_DistrubutedCache.RefreshAsync(key, token);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception ex)
            {
                HandleConnectionError(ex);
                throw new RedisCacheWrapperException(ex);
            }
        }

        /// <summary>
        /// Removes the specified key from the underlying cache.
        /// </summary>
        /// <param name="key">The cache key.</param>
        public void Remove(string key)
        {
            try
            {
                m_DistrubutedCache.Remove(key);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception e)
            {
                HandleConnectionError(e);
                throw new RedisCacheWrapperException(e);
            }
        }

        /// <summary>
        /// Removes the specified key from the underlying cache asynchronously
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="token">The async token.</param>
        /// <returns></returns>
        public async Task RemoveAsync(string key, CancellationToken token = default(CancellationToken))
        {
            try
            {
                await m_DistrubutedCache.RemoveAsync(key, token);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception ex)
            {
                HandleConnectionError(ex);
                throw new RedisCacheWrapperException(ex);
            }
        }

        /// <summary>
        /// Sets a value in the underlying cache.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="value">The byte values.</param>
        /// <param name="options">The distributed cache entry options for absolute and/or sliding expiration.</param>
        public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
        {
            try
            {
                m_DistrubutedCache.Set(key, value, options);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception e)
            {
                HandleConnectionError(e);
                throw new RedisCacheWrapperException(e);
            }
        }

        /// <summary>
        /// Sets a value in the underlying cache asynchronously
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="value">The byte values.</param>
        /// <param name="options">The distributed cache entry options for absolute and/or sliding expiration.</param>
        /// <param name="token">The async token.</param>
        /// <returns></returns>
        public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default(CancellationToken))
        {
            try
            {
                await m_DistrubutedCache.SetAsync(key, value, options, token);
                Interlocked.Exchange(ref m_NumberError, 0);
            }
            catch (Exception ex)
            {
                HandleConnectionError(ex);
                throw new RedisCacheWrapperException(ex);
            }
        }

        /// <summary>
        /// Handle connection error by switching over to a memory distrubuted cache is the consecutive
        /// errors on an attempt to connect to Redis overpast an expected value.  It implements a small
        /// version of the CircuitBreaker pattern, except Redis isn't overloaded but unreachable.
        /// </summary>
        /// <param name="ex">The exception</param>
        private void HandleConnectionError(Exception ex)
        {
            var currentError = Interlocked.Increment(ref m_NumberError);
            // Equality, not >=, makes the switch and timer start happen once per run of failures;
            // errors past the threshold only keep counting. A threshold of zero or less from
            // config never trips, since the count starts at 1.
            if (currentError == m_MaxConsecutiveErrors)
            {
                // Data written to Redis is not copied over, so every key misses until rebuilt in
                // memory.
                UseMemoryDistributedCache();

                Log.Error(ex.Message);
                Log.Info("RedisCache is unresponsive. Switching to MemoryDistributedCache while RedisCache is unresponsive.");

                StartCheckTimer();
            }
            else if (currentError == 1)
            {
                // Only the first error of a run is logged, to avoid flooding the log while Redis
                // is down.
                Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Create a new timer if it does not exist.  Schedule the call back to every designated interval
        /// </summary>
        private void StartCheckTimer()
        {
            if (m_RedisCache != null)
            {
                // Both due time and period are one minute, so the first check happens a minute
                // after switching and repeats until Redis answers.
                m_CheckTimer = new Timer(CheckConnection, null, c_RedisCheckIntervals, c_RedisCheckIntervals);
            }
        }

        /// <summary>
        /// Call back to check and verify if Redis is up and connectable again
        /// </summary>
        /// <param name="state">The object state</param>
        private void CheckConnection(object state)
        {
            try
            {
                // Any call that will return a non connection exception result
                // will reset the cache wrapper back to using RedisCache again
                var value = m_RedisCache.Get("FakeConnectionCheckKey");

                // Any answer, including null for a missing key, counts as Redis being back; the
                // memory cache keeps its entries but is no longer read.
                ResetToRedisCache();
            }
            catch
            {
                // Ignore exceptions
            }
        }

        /// <summary>
        /// Resets the cache wrapper to switch back to using RedisCache
        /// </summary>
        private void ResetToRedisCache()
        {
            Log.Info("RedisCache is responsive. Switching back to it.");

            // This swap runs on a timer thread with no lock; callers may briefly still use the
            // memory cache in progress.
            m_DistrubutedCache = m_RedisCache;
            // Reset Error count
            Interlocked.Exchange(ref m_NumberError, 0);
            // Stop the timer and release it
            m_CheckTimer?.Dispose();
        }

        /// <summary>
        /// Lazy construct and make use of the MemoryDistributedCache
        /// </summary>
        private void UseMemoryDistributedCache()
        {
            // The memory cache is built once and reused, so entries written during an earlier
            // outage are still there on the next switch.
            if (m_MemoryDistributedCache == null)
            {
                MemoryDistributedCacheOptions memoryCacheOptions = new MemoryDistributedCacheOptions();
                memoryCacheOptions.Clock = new SystemClock();

                m_MemoryDistributedCache = new MemoryDistributedCache(Options.Create<MemoryDistributedCacheOptions>(memoryCacheOptions));
            }
            m_DistrubutedCache = m_MemoryDistributedCache;
        }

        /// <summary>
        /// Sets the maximum consecutive errors from the connection string.
        /// The default value is 20.
        /// </summary>
        /// <param name="redisCacheConnection"></param>
        private void SetMaximumConsecutiveErrors(string redisCacheConnection)
        {
            // The connection string is a comma list of key=value pairs, e.g.
            // "host:6379,maxConsecutiveErrors=5" gives a threshold of 5.
            var keyValues = redisCacheConnection.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var keyValue in keyValues)
            {
                if (string.IsNullOrWhiteSpace(keyValue))
                {
                    continue;
                }

                var index = keyValue.IndexOf('=');
                // Index > 0 skips entries with no '=' and entries that start with '=', which have
                // no key.
                if (index > 0)
                {
                    var key = keyValue.Substring(0, index).Trim();
                    if (key.Equals(c_MaxConsecutiveErrorsOptionKey, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var value = keyValue.Substring(index + 1).Trim();
                        // TryParse writes 0 on failure, so the default must be put back
                        // explicitly; a later duplicate entry overrides an earlier one.
                        if (!int.TryParse(value, out m_MaxConsecutiveErrors))
                        {
                            // If invalid, set back to default
                            m_MaxConsecutiveErrors = c_DefaultMaxConsecutiveErrors;
                        }
                    }
                }
            }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("RedisCacheWrapper");
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Represents an exception for RedisCacheWrapper
    /// </summary>
    public class RedisCacheWrapperException : Exception
    {
        public RedisCacheWrapperException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wraps the original error as InnerException so the cause stays available while callers
        /// catch one type.
        /// </summary>
        public RedisCacheWrapperException(Exception innerExcpetion) : base("An exception occured with RedisCache", innerExcpetion)
        {
        }
    }
}
