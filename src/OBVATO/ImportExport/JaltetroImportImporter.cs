/*
 * Records a file tree as JaltetroImport rows, one Import call per entry, and links each entry to
 * the saved row of its parent directory. A directory that saves successfully has its index mapped
 * to its new row id. A child can therefore resolve its parent only if that directory was imported
 * earlier in the same session. Initialize must run before Import, and Terminate or Dispose clears
 * the mapping.
 */
using System;
using System.Collections.Generic;
using System.Security;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Conversion;

namespace OBVATO.ImportExport
{
    public class JaltetroImportImporter : IDisposable
    {
        private class IndexMappingItem
        {
            public int Id;
            public int ParentIndex;
        }

        /// <summary>
        /// Keys are the Index values of saved directories. The map is null until Initialize and
        /// again after Terminate or Dispose.
        /// </summary>
        private Dictionary<int, IndexMappingItem> m_IndexIdMapping;
        private Context m_Context;
        private Logger m_logger;
        private bool _disposed = false;

        public JaltetroImportImporter(Context context)
        {
            m_Context = context;
        }

        ~JaltetroImportImporter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return early. The disposing flag is not read, so the finalizer and an
            // explicit Dispose do the same work.
            if (_disposed) return;
            if (m_IndexIdMapping != null)
            {
                m_IndexIdMapping.Clear();
                m_IndexIdMapping = null;
            }
            _disposed = true;
        }

        public void Initialize()
        {
            m_IndexIdMapping = new Dictionary<int, IndexMappingItem>();
        }

        /// <summary>
        /// Returns the Save status. It returns Failed when Initialize was not called, and
        /// DbQueryNullResult when the parent index has no mapping.
        /// </summary>
        public Status Import(JCFileInfo fileInfo, int objectId, int objectClassId, int jaltetroDocId)
        {
            if (m_IndexIdMapping == null)
            {
                Log.Error("You must first call Initialize() before importing.");
                return Status.Failed;
            }
            // An entry with ParentIndex above zero stores its short Name, while a top-level entry
            // stores its FullName. FullName is always stored lower-cased.
            JaltetroImport jaltetroImport = new JaltetroImport(m_Context)
            {
                IsDirectory = fileInfo.IsDirectory,
                Name = fileInfo.ParentIndex > 0 ? fileInfo.Name : fileInfo.FullName,
                FullName = fileInfo.FullName.ToLower(),
                FileCreated = fileInfo.CreationTime,
                FileModified = fileInfo.LastWriteTime,
                Size = fileInfo.Length,
                JaltetroDocId = jaltetroDocId
            };
            // The object link is set only when both ids are nonzero. For example, objectId 5 with
            // class 0 leaves both fields unset.
            if (objectClassId != 0 && objectId != 0)
            {
                jaltetroImport.ObjectClassId = objectClassId;
                jaltetroImport.ObjectId = objectId;
            }
            if (fileInfo.ParentIndex > 0)
            {
                if (!m_IndexIdMapping.ContainsKey(fileInfo.ParentIndex))
                {
                    Log.Error("Could not find the directory with the index {0}.", fileInfo.ParentIndex);
                    return Status.DbQueryNullResult;
                }
                jaltetroImport.ParentId = m_IndexIdMapping[fileInfo.ParentIndex].Id;
            }
            Status retStatus = jaltetroImport.Save();
            if (retStatus == Status.Ok && fileInfo.IsDirectory)
            {
                // Only directories are recorded. A failed Save leaves no mapping, so its children
                // later fail the lookup. Importing the same index again overwrites the entry.
                m_IndexIdMapping[fileInfo.Index] = new IndexMappingItem()
                {
                    Id = jaltetroImport.Id,
                    ParentIndex = fileInfo.ParentIndex
                };
            }
            return retStatus;
        }

        public Status Terminate()
        {
            // The object is not marked disposed, so Initialize can start a new session afterwards.
            m_IndexIdMapping.Clear();
            m_IndexIdMapping = null;
            return Status.Ok;
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first use and then reused.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("GedImportImporter");
                return m_logger;
            }
        }
    }
}
