using System;
using System.IO;

namespace OBVATO.Core
{
    /// <summary>
    /// An object loaded from a file (FileName) and reloaded when the file changes. Refresh() looks
    /// at the file at most once every CheckTimeout milliseconds (0: on every call); it runs
    /// DoRefresh() when the file was never loaded, when the last load failed, or when the file's
    /// last write time has changed since the last load, and returns whether the object is loaded.
    /// </summary>
    public abstract class RefreshableObject
    {
        private readonly object m_Lock = new object();
        private DateTime? m_LoadedWriteTime;
        private DateTime m_LastCheck = DateTime.MinValue;
        private bool m_IsLoaded;

        protected RefreshableObject()
        {
        }

        protected RefreshableObject(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The file the object is loaded from; a new name forces the next Refresh() to load.
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
            set
            {
                lock (m_Lock)
                {
                    m_FileName = value;
                    m_IsLoaded = false;
                    m_LoadedWriteTime = null;
                }
            }
        }
        private string m_FileName;

        /// <summary>
        /// Milliseconds between two looks at the file; within that time Refresh() keeps the loaded
        /// state.
        /// </summary>
        public double CheckTimeout { get; set; }

        public bool Refresh()
        {
            lock (m_Lock)
            {
                DateTime now = DateTime.UtcNow;
                if (m_IsLoaded && CheckTimeout > 0 && (now - m_LastCheck).TotalMilliseconds < CheckTimeout)
                    return true;
                m_LastCheck = now;

                DateTime? writeTime = (!string.IsNullOrEmpty(FileName) && File.Exists(FileName)) ? File.GetLastWriteTimeUtc(FileName) : (DateTime?)null;
                if (m_IsLoaded && writeTime.HasValue && writeTime == m_LoadedWriteTime)
                    return true;

                m_IsLoaded = DoRefresh();
                m_LoadedWriteTime = m_IsLoaded ? writeTime : null;
                return m_IsLoaded;
            }
        }

        /// <summary>
        /// Loads the object from FileName; true when it is loaded.
        /// </summary>
        protected abstract bool DoRefresh();
    }
}
