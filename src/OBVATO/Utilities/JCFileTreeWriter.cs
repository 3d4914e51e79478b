/*
 * Collects file and folder entries and saves them as one snapshot file. Add writes each entry's
 * text block to a temporary file and keeps a small index record in memory. Save writes the header,
 * the end position of the index, all records in insertion order, then copies the temporary file
 * after them. Dispose closes and deletes the temporary file, so it must come after the last Save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Writes the snapshot that JCFileTreeReader reads (version 3): the header, the 4-byte end
    /// position of the index region, one 25-byte index record per entry, then the UTF-8 info
    /// blocks "FullName|CreationTime|LastWriteTime". Info blocks go to a temporary file as entries
    /// are added, so only the small index records stay in memory until Save.
    /// </summary>
    class JCFileTreeWriter : JCFileTreeIO, IDisposable
    {
        private Boolean _disposed;
        private List<JCFileTreeIndex> m_Indexes = new List<JCFileTreeIndex>();
        private String m_InfoFileName;
        /// <summary>
        /// Opened for reading and writing because Save rewinds it and reads it back.
        /// </summary>
        private FileStream m_InfoStream;

        public JCFileTreeWriter()
        {
            m_InfoFileName = Singleton<TempFileManager>.Instance.GetTempFileName();
            m_InfoStream = new FileStream(m_InfoFileName, FileMode.Create, FileAccess.ReadWrite);
        }

        #region Dispose Pattern
        ~JCFileTreeWriter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Repeated calls do nothing, so the temporary file is deleted only once.
            if (_disposed) return;

            if (m_InfoStream != null)
            {
                m_InfoStream.Dispose();
                m_InfoStream = null;
            }
            if (m_InfoFileName != null)
            {
                File.Delete(m_InfoFileName);
                m_InfoFileName = null;
            }
            m_Indexes = null;

            _disposed = true;
        }
        #endregion

        public void Add(JCFileInfo fileInfo)
        {
            Byte[] info = Encoding.UTF8.GetBytes(String.Join("|",
                fileInfo.FullName,
                fileInfo.CreationTime.ToString(c_DateTimeFormat, CultureInfo.InvariantCulture),
                fileInfo.LastWriteTime.ToString(c_DateTimeFormat, CultureInfo.InvariantCulture)));

            m_Indexes.Add(new JCFileTreeIndex()
            {
                Index = fileInfo.Index,
                ParentIndex = fileInfo.ParentIndex,
                IsDirectory = fileInfo.IsDirectory,
                FileSize = fileInfo.Length,
                Offset = (Int32)m_InfoStream.Length,
                Length = info.Length
            });

            // Moving to the end keeps each new block after the earlier ones, even after Save has
            // read the stream.
            m_InfoStream.Seek(0, SeekOrigin.End);
            m_InfoStream.Write(info, 0, info.Length);
        }

        public void Save(String path)
        {
            using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                output.Write(Version3Header, 0, Version3Header.Length);
                // The info region starts here, so each block lies at this position plus its
                // offset; three 25-byte records put it at HeaderSize + 75.
                Byte[] indexEnd = BitConverter.GetBytes(HeaderSize + m_Indexes.Count * c_IndexInfoSize);
                output.Write(indexEnd, 0, indexEnd.Length);

                foreach (JCFileTreeIndex index in m_Indexes)
                {
                    // The six fields are written in this order, in the machine's byte order, and
                    // the reader must use the same order and sizes.
                    Write(output, BitConverter.GetBytes(index.Index));
                    Write(output, BitConverter.GetBytes(index.ParentIndex));
                    Write(output, BitConverter.GetBytes(index.IsDirectory));
                    Write(output, BitConverter.GetBytes(index.FileSize));
                    Write(output, BitConverter.GetBytes(index.Offset));
                    Write(output, BitConverter.GetBytes(index.Length));
                }

                // Buffered blocks are flushed and the stream rewound, so the whole info region is
                // copied and not only what lies past the current position.
                m_InfoStream.Flush();
                m_InfoStream.Seek(0, SeekOrigin.Begin);
                m_InfoStream.CopyTo(output);
            }
        }

        private static void Write(Stream stream, Byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
