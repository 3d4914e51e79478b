using System;
using System.IO;

namespace AlvoBex.Client
{
    /// <summary>
    /// Cuts a stream into parts of a fixed size for a multi-part upload. The source is read from
    /// its current position; each part is a new MemoryStream, null once the source is exhausted.
    /// </summary>
    public class ChunkedStream
    {
        private readonly Stream m_Source;
        private readonly int m_ChunkSize;
        private readonly long m_Length;
        private int m_Read;

        public ChunkedStream(Stream source, int chunkSize)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (chunkSize <= 0) throw new ArgumentOutOfRangeException(nameof(chunkSize));
            m_Source = source;
            m_ChunkSize = chunkSize;
            m_Length = source.CanSeek ? source.Length - source.Position : -1;
        }

        /// <summary>
        /// The number of parts; an empty stream still makes one (empty) part. 1 when the length
        /// cannot be known.
        /// </summary>
        public int GetNumberOfChunks()
        {
            if (m_Length <= 0) return 1;
            return (int)((m_Length + m_ChunkSize - 1) / m_ChunkSize);
        }

        public Stream GetNextChunk()
        {
            byte[] buffer = new byte[m_ChunkSize];
            int total = 0;
            int read;
            while (total < m_ChunkSize && (read = m_Source.Read(buffer, total, m_ChunkSize - total)) > 0)
                total += read;

            // The first call always yields a part, so an empty file is still uploaded once.
            if (total == 0 && m_Read > 0) return null;

            m_Read++;
            return new MemoryStream(buffer, 0, total, false);
        }
    }
}
