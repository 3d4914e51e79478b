/*
 * Keeps released database connections for reuse and disposes of those left idle too long. Get
 * first takes a pooled connection with the same connection string as the storage; otherwise it
 * asks the storage for a new one, and it opens the connection if it is closed. Release timestamps
 * a returned connection and starts a timer. Each tick removes the connections idle at least the
 * timeout and disposes of them outside the lock, and the timer stops when the pool empties. All
 * list access goes through one static lock, because the timer callback runs on another thread.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Timer = System.Timers.Timer;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Pairs a returned connection with the moment it was released; the idle check measures from
    /// that stamp.
    /// </summary>
    class PooledConnection
    {
        #region Constructors
        public PooledConnection(DbConnection connection)
        {
            Connection = connection;
            ReleaseTime = DateTime.Now;
        }
        #endregion

        #region Public
        public DbConnection Connection
        {
            get; set;
        }

        public DateTime ReleaseTime
        {
            get; private set;
        }

        #endregion
    }

    public class ConnectionPool : Singleton<ConnectionPool>
    {
        #region Constructors and Destructor
        private ConnectionPool()
        {
            // In milliseconds; used both as the timer period and as the idle age after which a
            // pooled connection is dropped.
            m_idleTimeout = 1000;

            m_availableConnections = new List<PooledConnection>();

            m_timer = new Timer(m_idleTimeout);
            m_timer.Elapsed += Cleanup;
        }
        #endregion

        #region Public
        public DbConnection Get(DbStorage storage)
        {
            // The connection is removed from the pool under the lock, so two callers never receive
            // the same pooled connection.
            DbConnection connection = GetAvailableConnection(storage);

            if (connection == null || connection.State == System.Data.ConnectionState.Broken)
            {
                Log.Trace("Create Connection");

                connection = storage.CreateDbConnection();
            }
            else
            {
                Log.Trace("Reuse Connection");
            }

            // A freshly created connection and a closed pooled one are both opened here; an
            // already open pooled connection is returned as is.
            if (connection.State == System.Data.ConnectionState.Closed)
            {
                Log.Trace("Open Connection");

                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // If opening fails, the caller gets null rather than an exception, so callers
                    // must check the result.
                    connection.Dispose();
                    connection = null;
                }
            }

            return connection;
        }

        public void Release(DbConnection connection)
        {
            lock (m_lock)
            {
                Log.Trace("Release Connection");

                // Entries are appended at the end and lookups take the first match, so the
                // longest-waiting connection for a given connection string is reused first.
                m_availableConnections.Add(new PooledConnection(connection));

                // Starting the timer only when it is stopped keeps its phase. Example at 1000 ms:
                // A is released at 0 and starts the timer, and B is released at 300. The tick near
                // 1000 drops A but keeps B, which is 700 ms idle, and the tick near 2000 drops B.
                // A connection can therefore sit idle for nearly twice the timeout.
                if (!m_timer.Enabled)
                {
                    m_timer.Start();
                }
            }
        }

        /// <summary>
        /// Disposes of every pooled connection without stopping the timer; the next tick finds an
        /// empty list and stops it.
        /// </summary>
        public void ClearAll()
        {
            lock (m_lock)
            {
                foreach (PooledConnection pooled in m_availableConnections)
                {
                    pooled.Connection.Dispose();
                }

                m_availableConnections.Clear();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Setting a new value also updates the timer period, so the tick rate and the idle age
        /// stay equal.
        /// </summary>
        private double IdleTimeout
        {
            get
            {
                return m_idleTimeout;
            }
            set
            {
                if (value != m_idleTimeout)
                {
                    m_idleTimeout = value;
                    m_timer.Interval = m_idleTimeout;                    
                }
            }
        }

        private DbConnection GetAvailableConnection(DbStorage storage)
        {
            DbConnection result = null;

            lock (m_lock)
            {
                PooledConnection pooled = m_availableConnections.FirstOrDefault(x => x.Connection.ConnectionString.Equals(storage.ConnectionString));
                if (pooled != null)
                {
                    Log.Trace("Remove Available");

                    m_availableConnections.Remove(pooled);

                    // Once stopped, the timer does not tick again until the next Release restarts
                    // it.
                    if (m_availableConnections.Count == 0)
                    {
                        m_timer.Stop();
                    }

                    result = pooled.Connection;
                }
            }

            return result;
        }

        private void Cleanup(Object sender, System.Timers.ElapsedEventArgs e)
        {
            List<PooledConnection> connectionsTimedOut = null;
            lock (m_lock)
            {
                Log.Trace("Cleanup");

                DateTime now = DateTime.Now;

                // Timed-out entries are copied into a separate list first, because removing from
                // m_availableConnections while enumerating its Where query would invalidate the
                // enumeration.
                connectionsTimedOut = GetTimedOutConnections(now);

                foreach (PooledConnection connection in connectionsTimedOut)
                {
                    Log.Trace("Remove Connection");

                    m_availableConnections.Remove(connection);
                }

                if (m_availableConnections.Count == 0)
                {
                    m_timer.Stop();
                }
            }

            // Disposal happens after the lock is released, so slow closes do not hold up Get or
            // Release. Exceptions are swallowed, so one failing connection does not stop the rest.
            foreach (PooledConnection connection in connectionsTimedOut)
            {
                try
                {
                    connection.Connection.Dispose();
                }
                catch
                {
                }
            }
        }

        private List<PooledConnection> GetTimedOutConnections(DateTime now)
        {
            List<PooledConnection> connectionsTimedOut = new List<PooledConnection>();

            // Uses >=, so a connection idle for exactly the timeout counts as timed out.
            IEnumerable<PooledConnection> connections = m_availableConnections
                .Where(x => (now - x.ReleaseTime).TotalMilliseconds >= m_idleTimeout);

            foreach (PooledConnection connection in connections)
            {
                connectionsTimedOut.Add(connection);
            }

            return connectionsTimedOut;
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Static, so one lock guards the list and the timer across caller threads and the timer
        /// thread.
        /// </summary>
        private static Object m_lock = new Object();
        private double m_idleTimeout;
        private Timer m_timer;
        private List<PooledConnection> m_availableConnections;

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.Storage.ConnectionPool");
                }

                return m_logger;
            }
        }

        #endregion
    }
}
