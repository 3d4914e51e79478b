/*
 * Holds flat snapshots of files and directories (path, timestamps, size, kind) and links them into
 * a tree by number through Index and ParentIndex. JCFileInfo copies its values once from an
 * AlphaFS FileInfo or DirectoryInfo, so later changes on disk are not reflected. JCFileTreeIndex
 * is a mutable tree node: its child nodes and ancestor indexes hang off the node, beside a size,
 * an offset and a length.
 */
using Alphaleonis.Win32.Filesystem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Utilities
{
    /// <summary>
    /// File Info
    /// </summary>
    public class JCFileInfo
    {
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public JCFileInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public JCFileInfo(FileInfo fileInfo, int index, int parentIndex)
        {
            // The caller supplies both numbers; nothing here checks that ParentIndex refers to an
            // existing entry.
            Index = index;
            ParentIndex = parentIndex;
            FullName = fileInfo.FullName;
            CreationTime = fileInfo.CreationTime;
            LastWriteTime = fileInfo.LastWriteTime;
            Length = fileInfo.Length;
            IsDirectory = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public JCFileInfo(DirectoryInfo fileInfo, int index, int parentIndex)
        {
            Index = index;
            ParentIndex = parentIndex;
            FullName = fileInfo.FullName;
            CreationTime = fileInfo.CreationTime;
            LastWriteTime = fileInfo.LastWriteTime;
            // A directory's Length is fixed at 0, so summing Length over a mixed set of entries
            // counts only file bytes.
            Length = 0;
            IsDirectory = true;
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            // Splits on both backslash and forward slash and drops empty pieces, so
            // "C:\data\logs\" yields "logs". A FullName made only of separators makes Last()
            // throw, and a null FullName throws as well.
            get { return FullName.Split(@"\/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Last(); }
        }

        /// <summary>
        /// Full Name
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Creation Time
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Last Write Time
        /// </summary>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// File Size
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Folder Flag
        /// </summary>
        public bool IsDirectory { get; set; }

        /// <summary>
        /// File Index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// File Parent Index
        /// </summary>
        public int ParentIndex { get; set; }
    }

    /// <summary>
    /// File Tree Index
    /// </summary>
    internal class JCFileTreeIndex
    {
        private List<JCFileTreeIndex> m_Children;
        public List<JCFileTreeIndex> Children
        {
            get
            {
                // Created on first access, so Children never returns null and callers can add to
                // it directly.
                if (m_Children == null)
                {
                    m_Children = new List<JCFileTreeIndex>();
                }

                return m_Children;
            }
        }

        private List<int> m_Ancestors;
        public List<int> Ancestors
        {
            get
            {
                // Created lazily like Children; it holds plain int indexes, not node references.
                if (m_Ancestors == null)
                {
                    m_Ancestors = new List<int>();
                }

                return m_Ancestors;
            }
        }

        public int Index { get; set; }
        public int ParentIndex { get; set; }
        public bool IsDirectory { get; set; }
        public long FileSize { get; set; }
        public int Offset { get; set; }
        public int Length { get; set; }
    }
}
