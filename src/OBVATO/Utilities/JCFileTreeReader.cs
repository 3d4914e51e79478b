/*
 * Reads a file-tree file in the format JCFileTreeWriter saves. Open checks the leading header:
 * version 3 and version 2 files carry a 4-byte end offset for the index region, and anything else
 * is taken as legacy pipe-separated text, rewritten to a temporary file through a JCFileTreeWriter
 * and reopened. ReadIndexes then reads fixed 25-byte index records from just after the header.
 * ReadFileInfo seeks into the text section after the index region to decode one entry's name and
 * timestamps. Dispose deletes the temporary file, if there is one.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using File = Alphaleonis.Win32.Filesystem.File;

namespace OBVATO.Utilities
{
    class JCFileTreeReader : JCFileTreeIO, IDisposable
    {
        
        private Boolean _disposed;
        /// <summary>
        /// Absolute end position of the index region, read from the header; records are read while
        /// the stream is before it, and text offsets are counted from it.
        /// </summary>
        private Int32 m_IndexSize;
        private FileStream m_Stream;
        /// <summary>
        /// Temporary file made by Convert; Dispose deletes it.
        /// </summary>
        private String m_ConvertedFileName;
        /// <summary>
        /// Version 2 text is decoded as Windows-1252 instead of UTF-8.
        /// </summary>
        private Boolean m_IsVersion2;
        private Logger m_logger ;

        public JCFileTreeReader()
        { }

        #region Dispose Pattern
        ~JCFileTreeReader()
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
            if (_disposed) return;

            if (m_Stream != null)
            {
                m_Stream.Dispose();
                m_Stream = null;
            }

            if (!String.IsNullOrWhiteSpace(m_ConvertedFileName))
            {
                File.Delete(m_ConvertedFileName);
                m_ConvertedFileName = null;
            }

            _disposed = true;
        }
        #endregion

        /// <summary>
        /// An empty file leaves the stream open with no header read; ReadIndexes and ReadFileInfo
        /// then report no entries. Both header checks use a buffer the length of the version 3
        /// header.
        /// </summary>
        public void Open(String path)
        {
            try
            {
                m_Stream = File.Open(path, FileMode.Open);

                if (m_Stream.Length == 0)
                    return;

                Byte[] header = new Byte[JCFileTreeIO.Version3Header.Length];
                m_Stream.Read(header, 0, header.Length);

                if (header.Matches(JCFileTreeIO.Version3Header))
                {
                    GetIndexSize();
                }
                else if (header.Matches(JCFileTreeIO.Version2Header))
                {
                    GetIndexSize();
                    m_IsVersion2 = true;
                }
                else
                {
                    // An unrecognised header means legacy text; Convert closes this stream and
                    // replaces m_Stream with one on the converted file.
                    Convert(path);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Lazy; each run starts again just past the header. The stream is shared with
        /// ReadFileInfo, so iteration must finish before details are read.
        /// </summary>
        public IEnumerable<JCFileTreeIndex> ReadIndexes()
        {
            if (m_Stream == null)
                throw new Exception("Please call Open before calling this method");
            if (m_Stream.Length == 0)
                yield break;


            if (m_Stream.Position != HeaderSize)
                m_Stream.Seek(HeaderSize, SeekOrigin.Begin);

            while (m_Stream.Position < m_IndexSize)
            {
                yield return ReadCurrentIndex();
            }
        }

        /// <summary>
        /// Offset is relative to the end of the index region. Example: with m_IndexSize 1000 and
        /// Offset 40, Length bytes are read from position 1040. An empty file gives null.
        /// </summary>
        public JCFileInfo ReadFileInfo(JCFileTreeIndex index)
        {
            if (m_Stream.Length == 0)
                return null;

            var pos = GetInfoPosition(index.Offset);
            if (m_Stream.Position != pos)
                m_Stream.Seek(pos, SeekOrigin.Begin);

            Byte[] bytes = new Byte[index.Length];
            m_Stream.Read(bytes, 0, bytes.Length);

            String content = m_IsVersion2 ? Encoding.GetEncoding(1252).GetString(bytes) : Encoding.UTF8.GetString(bytes);
 

            return Deserialize(content, index);
        }

        /// <summary>
        /// Reads the original path line by line as legacy records, saves them with a writer to a
        /// temporary file, then runs Open on that file. A parse failure propagates.
        /// </summary>
        private void Convert(String path)
        {
            m_ConvertedFileName = null;

            try
            {
                m_Stream.Dispose();
                m_ConvertedFileName = Singleton<TempFileManager>.Instance.GetTempFileName();

                using (var writer = new JCFileTreeWriter())
                {
                    foreach (var line in File.ReadLines(path))
                    {
                        writer.Add(DeserializeLegacy(line));
                    }

                    writer.Save(m_ConvertedFileName);
                }

                this.Open(m_ConvertedFileName);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// A legacy line has seven '|' fields: Index, ParentIndex, FullName, creation time, last
        /// write time, length and directory flag. Any other field count, or a field that fails to
        /// parse, throws.
        /// </summary>
        private JCFileInfo DeserializeLegacy(String fileInfoStr)
        {
            String[] segments = fileInfoStr.Split('|');

            if (segments.Length != 7)
                throw new Exception("Cannot parse JCFileInfo instance because the input string is invalid.");

            JCFileInfo file = null;

            try
            {
                file = new JCFileInfo();

                file.Index = segments[0].ToInteger();
                file.ParentIndex = segments[1].ToInteger();
                file.FullName = segments[2];
                file.CreationTime = DateTime.ParseExact(segments[3], c_DateTimeFormat, CultureInfo.InvariantCulture);
                file.LastWriteTime = DateTime.ParseExact(segments[4], c_DateTimeFormat, CultureInfo.InvariantCulture);
                file.Length = Int64.Parse(segments[5]);
                file.IsDirectory = segments[6].ToBool();
            }
            catch (Exception ex)
            {
                file = null;
                throw new Exception("Cannot parse JCFileInfo instance because the input string is invalid.", ex);
            }
            return file;
        }

        /// <summary>
        /// Reads the 4 bytes right after the header and decodes them with BitConverter, which uses
        /// machine byte order.
        /// </summary>
        private void GetIndexSize()
        {
            Byte[] sizeContainner = new Byte[4];
            m_Stream.Read(sizeContainner, 0, sizeContainner.Length);

            m_IndexSize = BitConverter.ToInt32(sizeContainner, 0);
        }

        /// <summary>
        /// A 25-byte record: Index at 0, ParentIndex at 4, directory flag at 8, FileSize at 9,
        /// Offset at 17 and Length at 21, with no padding.
        /// </summary>
        private JCFileTreeIndex ReadCurrentIndex()
        {
            Byte[] fileSegment = new Byte[(sizeof(Int32) * 4) + sizeof(bool) + sizeof(Int64)];
            m_Stream.Read(fileSegment, 0, fileSegment.Length);

            return new JCFileTreeIndex()
            {
                Index = BitConverter.ToInt32(fileSegment, 0),
                ParentIndex = BitConverter.ToInt32(fileSegment, 4),
                IsDirectory = BitConverter.ToBoolean(fileSegment, 8),
                FileSize = BitConverter.ToInt64(fileSegment, 9),
                Offset = BitConverter.ToInt32(fileSegment, 17),
                Length = BitConverter.ToInt32(fileSegment, 21)
            };
        }

        private Int32 GetInfoPosition(Int32 relativePosition)
        {
            return relativePosition + m_IndexSize;
        }

        /// <summary>
        /// The text holds only FullName and the two timestamps; size, numbers and the directory
        /// flag come from the index record. A name that contains '|' splits into more than three
        /// pieces and is rejected.
        /// </summary>
        private JCFileInfo Deserialize(String fileInfoStr, JCFileTreeIndex index)
        {
            String[] segments = fileInfoStr.Split('|');

            if (segments.Length != 3)
                throw new Exception("Cannot parse JCFileInfo instance because the input string is invalid.");

            JCFileInfo file = null;

            try
            {
                file = new JCFileInfo()
                {
                    FullName = segments[0],
                    CreationTime = DateTime.ParseExact(segments[1], c_DateTimeFormat, CultureInfo.InvariantCulture),
                    LastWriteTime = DateTime.ParseExact(segments[2], c_DateTimeFormat, CultureInfo.InvariantCulture),
                    Length = index.FileSize,
                    Index = index.Index,
                    ParentIndex = index.ParentIndex,
                    IsDirectory = index.IsDirectory
                };
            }
            catch (Exception ex)
            {
                file = null;
                throw new Exception("Cannot parse BriefFileInfo instance because the input string is invalid.", ex);
            }
            return file;
        }
        
        #region Logger

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JCFileTreeReader");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
