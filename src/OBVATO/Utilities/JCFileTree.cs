/*
 * Builds and queries a flat, 1-based index of a directory tree kept in a serialized file. Discover
 * walks a folder depth-first, numbers each entry, and passes the entries in batches to a
 * JCFileTreeWriter; Save then writes them to a path. Load opens such a file through a
 * JCFileTreeReader. On the first query the index records are read, linked to their parents and
 * ancestors, and used to filter enumerations, while each entry's full details are read from the
 * reader one item at a time. Find adds a case-insensitive path map, built on first use, over the
 * same records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using OBVATO.Utilities.Logging;
using Alphaleonis.Win32.Filesystem;
using DirectoryInfo = Alphaleonis.Win32.Filesystem.DirectoryInfo;

namespace OBVATO.Utilities
{
    public class JCFileTree : IDisposable
    {
        /// <summary>
        /// Chooses what Enumerate returns: every entry, only non-directories, or only directories.
        /// </summary>
        public enum FilterType
        {
            Both,
            FileOnly,
            DirectoryOnly
        }

        private Boolean _disposed;
        /// <summary>
        /// Running counter used by Discover; each discovered entry takes the next value, so the
        /// root gets 1.
        /// </summary>
        private Int32 m_Index;
        /// <summary>
        /// Records in file order; code here finds entry N at position N - 1, so records must start
        /// at 1 and run in Index order.
        /// </summary>
        private List<JCFileTreeIndex> m_Indexes;
        /// <summary>
        /// Discovered entries not yet handed to the writer; DumpToTemp flushes them in batches.
        /// </summary>
        private List<JCFileInfo> m_structure;
        private JCFileTreeReader m_Reader;
        private JCFileTreeWriter m_Writer;
        /// <summary>
        /// Map from FullName to record, built on the first Find and cleared by Load.
        /// </summary>
        private Dictionary<String, JCFileTreeIndex> m_PathMappings;
        private Logger m_logger;

        #region Public Methods
        public JCFileTree()
        { }

        #region Dispose Pattern
        ~JCFileTree()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not checked, so the finalizer and Dispose release the reader and
        /// writer the same way; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (_disposed) return;

            m_Indexes = null;
            if (m_Reader != null)
            {
                m_Reader.Dispose();
                m_Reader = null;
            }

            if (m_Writer != null)
            {
                m_Writer.Dispose();
                m_Writer = null;
            }

            _disposed = true;
        }
        #endregion

        /// <summary>
        /// Depth is the ancestor count, so the root is 0 and its direct children are 1; the record
        /// is looked up at position Index - 1, and the result is 0 while no records are loaded.
        /// </summary>
        public Int32 GetLevel(JCFileInfo fileInfo)
        {
            if (m_Indexes == null || m_Indexes.Count == 0)
                return 0;

            return m_Indexes[fileInfo.Index - 1].Ancestors.Count;
        }

        /// <summary>
        /// Only opens the file; the empty list makes the next query load fresh records, and
        /// dropping the path map makes Find rebuild it.
        /// </summary>
        public void Load(String fileInfoFilePath)
        {
            InitializeIndexList();
            m_PathMappings = null;
            m_Reader = new JCFileTreeReader();
            m_Reader.Open(fileInfoFilePath);
        }

        /// <summary>
        /// Does nothing unless Discover created a writer; the writer is released afterwards, so a
        /// second Save with no new Discover writes nothing.
        /// </summary>
        public void Save(String path)
        {
            if (m_Writer == null)
                return;

            m_Writer.Save(path);
            m_Writer.Dispose();
            m_Writer = null;
        }

        public IEnumerable<JCFileInfo> Enumerate(SearchOption option)
        {
            return this.Enumerate(null, FilterType.Both, option);
        }

        public IEnumerable<JCFileInfo> EnumerateFiles(SearchOption option)
        {
            return this.Enumerate(null, FilterType.FileOnly, option);
        }

        public IEnumerable<JCFileInfo> EnumerateFiles(JCFileInfo directory, SearchOption option)
        {
            if (directory == null)
                return this.EnumerateFiles(option);

            var dirIndex = this.m_Indexes.FirstOrDefault(x => x.Index == directory.Index);
            if (dirIndex == null)
                throw new Exception("Invalid directory arguments");

            return this.Enumerate(dirIndex, FilterType.FileOnly, option);
        }

        public IEnumerable<JCFileInfo> EnumerateDirectories(SearchOption option)
        {
            // With no directory given, the root (Index 1) passes the directory filter under both
            // search options, so Skip(1) drops it, as it is the first record.
            return this.Enumerate(null, FilterType.DirectoryOnly, option).Skip(1);
        }

        public IEnumerable<JCFileInfo> EnumerateDirectories(JCFileInfo directory, SearchOption option)
        {
            if (directory == null)
                return this.EnumerateDirectories(option);

            var dirIndex = this.m_Indexes.FirstOrDefault(x => x.Index == directory.Index);
            if (dirIndex == null)
                throw new Exception("Invalid directory arguments");

            return this.Enumerate(dirIndex, FilterType.DirectoryOnly, option);
        }

        public Int32 Count()
        {
            LoadIndexes();
            return m_Indexes.Count;
        }

        /// <summary>
        /// The first record is the root; AddAsChildren has added every descendant's FileSize to it,
        /// so it holds the total for the tree. An empty file gives 0.
        /// </summary>
        public Int64 ComputeSize()
        {
            LoadIndexes();
            if (m_Indexes.Count > 0)
            {
                return m_Indexes.First().FileSize;
            }

            return 0;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Lazy: nothing is read until iteration starts, and each match costs one reader call for
        /// its details.
        /// </summary>
        private IEnumerable<JCFileInfo> Enumerate(JCFileTreeIndex directory, FilterType filterType, SearchOption option)
        {
            LoadIndexes();
            if (m_Indexes.Count == 0)
            {
                yield break;
            }

            foreach (var item in m_Indexes)
            {
                if (!MatchFilter(item, directory, filterType, option))
                    continue;

                yield return GetInfo(item);
            }
        }

        /// <summary>
        /// Type is checked first, then place. AllDirectories matches any descendant of the
        /// directory, or everything when there is none; TopDirectoryOnly matches direct children,
        /// or, with no directory, the root plus entries whose parent is 1. Other option values
        /// match nothing.
        /// </summary>
        private Boolean MatchFilter(JCFileTreeIndex item, JCFileTreeIndex directory, FilterType type, SearchOption option)
        {
            if (type != FilterType.Both)
            {
                if (item.IsDirectory && type == FilterType.FileOnly)
                    return false;
                else if (!item.IsDirectory && type == FilterType.DirectoryOnly)
                    return false;
            }

            if (option == SearchOption.AllDirectories)
            {
                return ((directory == null) || IsChild(item, directory, true));
            }
            else if (option == SearchOption.TopDirectoryOnly)
            {
                if (directory != null)
                    return IsChild(item, directory, false);

                return ((item.ParentIndex == 1) || (item.Index == 1));
            }
            return false;
        }

        /// <summary>
        /// Direct child when ParentIndex equals the directory's Index; in recursive mode the
        /// Ancestors list also admits deeper descendants. Example: item 7 with ParentIndex 5 and
        /// Ancestors [5, 2, 1] counts as a child of 2 only when recursive.
        /// </summary>
        private Boolean IsChild(JCFileTreeIndex item, JCFileTreeIndex directory, Boolean recursive)
        {
            Boolean relation = (item.ParentIndex == directory.Index);

            if (!relation && recursive)
                return item.Ancestors.Contains(directory.Index);

            return relation;
        }

        private JCFileInfo GetInfo(JCFileTreeIndex item)
        {
            return m_Reader.ReadFileInfo(item);
        }
        #endregion Private Methods

        #region JCFileTree search methods

        /// <summary>
        /// Returns null for an unknown path; the map reflects the file that was open when it was
        /// built.
        /// </summary>
        public JCFileInfo Find(String path)
        {
            if (m_PathMappings == null)
            {
                InitializePathMappings();
            }

            JCFileTreeIndex index = null;
            if (!m_PathMappings.TryGetValue(path, out index))
                return null;

            return this.GetInfo(index);
        }

        /// <summary>
        /// Reads every entry's details once, to key it by FullName; Add throws if two names differ
        /// only in case.
        /// </summary>
        private void InitializePathMappings()
        {
            LoadIndexes();
            m_PathMappings = new Dictionary<string, JCFileTreeIndex>(StringComparer.OrdinalIgnoreCase);

            foreach (var index in this.m_Indexes)
            {
                var info = GetInfo(index);
                m_PathMappings.Add(info.FullName, index);
            }
        }

        /// <summary>
        /// Numbering restarts at 1 and any earlier writer is replaced. Entries go to the writer,
        /// not to m_Indexes, so Save and Load must come before any query.
        /// </summary>
        public void Discover(String path)
        {
            m_Index = 0;
            InitializeStructure();

            if (m_Writer != null)
            {
                m_Writer.Dispose();
                m_Writer = new JCFileTreeWriter();
            }

            Discover(new DirectoryInfo(path));

            DumpToTemp();

            m_structure = null;
        }

        /// <summary>
        /// Pre-order walk: the directory takes the next number, then its files, then each
        /// subdirectory in turn, so parents always come before their children, as AddAsChildren
        /// requires. Example: root 1, its two files 2 and 3, its first subfolder 4.
        /// </summary>
        private void Discover(DirectoryInfo source, Int32 parentIndex = 0)
        {
            try
            {
                Add(new JCFileInfo(source, ++m_Index, parentIndex));
                parentIndex = m_Index;

                foreach (var file in source.EnumerateFiles())
                {
                    Add(new JCFileInfo(file, ++m_Index, parentIndex));
                }

                foreach (var dir in source.EnumerateDirectories())
                {
                    Discover(dir, parentIndex);
                }

                // Flushes once more than 1000 entries are pending, which bounds memory on large
                // trees.
                if (m_structure.Count > 1000)
                    DumpToTemp();
            }
            catch (System.Exception ex)
            {
                // An unreadable folder is logged and skipped; entries already added for it stay,
                // and numbering goes on from the current counter.
                Log.Error("Unable to enumerates files in {0}.", source.FullName);
                Log.Error(ex);
            }
        }

        private void InitializeIndexList()
        {
            m_Indexes = new List<JCFileTreeIndex>();
        }

        private void InitializeStructure()
        {
            m_structure = new List<JCFileInfo>();
        }

        /// <summary>
        /// Records are read only once while the list is non-empty; an empty file is read again on
        /// each call.
        /// </summary>
        private void LoadIndexes()
        {
            if (m_Reader == null)
                throw new Exception("You must call Load metod before enumerate files or folders.");

            if (m_Indexes != null && m_Indexes.Count > 0)
                return;

            foreach (var index in m_Reader.ReadIndexes())
            {
                Add(index);
            }
        }

        private void Add(JCFileTreeIndex fileInfo)
        {
            if (m_Indexes == null)
                InitializeIndexList();

            m_Indexes.Add(fileInfo);
            AddAsChildren(fileInfo);
        }

        private void Add(JCFileInfo fileInfo)
        {
            if (m_structure == null)
                InitializeStructure();

            m_structure.Add(fileInfo);
        }

        /// <summary>
        /// The parent must already sit at position ParentIndex - 1. Ancestors become the parent
        /// followed by the parent's ancestors, nearest first, and the entry's FileSize is added to
        /// each of them. Example: a 10-byte file two levels down adds 10 to its folder and to the
        /// root.
        /// </summary>
        private void AddAsChildren(JCFileTreeIndex fileInfo)
        {
            if (fileInfo.ParentIndex == 0) return;

            JCFileTreeIndex parent = m_Indexes[fileInfo.ParentIndex - 1];
            parent.Children.Add(fileInfo);
            
            fileInfo.Ancestors.Add(fileInfo.ParentIndex);
            fileInfo.Ancestors.AddRange(parent.Ancestors);

            foreach (var index in fileInfo.Ancestors)
            {
                m_Indexes[index - 1].FileSize += fileInfo.FileSize;
            }
        }

        /// <summary>
        /// Creates the writer on first use, logging a warning and rethrowing if that fails, then
        /// hands over the pending entries and starts a fresh list.
        /// </summary>
        private void DumpToTemp()
        {
            if (m_Writer == null)
            {
                try
                {
                    m_Writer = new JCFileTreeWriter();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Warning);
                    throw;
                }
            }

            foreach (var file in m_structure)
            {
                m_Writer.Add(file);
            }

            m_structure = new List<JCFileInfo>();
        }
        #endregion Search methods

        #region Logger

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JCFileTree");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
