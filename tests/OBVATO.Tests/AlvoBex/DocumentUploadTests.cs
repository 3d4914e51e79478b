/*
 * Checks how ChunkedStream splits a stream into parts of a fixed size: the count it announces, the
 * length of each part read in turn, and null once every part has been read.
 */
using System.IO;
using AlvoBex.Client;
using Xunit;

namespace OBVATO.Tests.AlvoBex
{
    /// <summary>
    /// A document is uploaded to the web service in parts of a fixed size.
    /// </summary>
    public class DocumentUploadTests
    {
        [Fact]
        public void FileIsCutIntoPartsOfTheChunkSize()
        {
            // 20 bytes in parts of 8 give 8, 8 and a last part holding the 4 bytes left, so three
            // parts in all.
            var chunks = new ChunkedStream(new MemoryStream(new byte[20]), 8);
            Assert.Equal(3, chunks.GetNumberOfChunks());
            Assert.Equal(8, chunks.GetNextChunk().Length);
            Assert.Equal(8, chunks.GetNextChunk().Length);
            Assert.Equal(4, chunks.GetNextChunk().Length);
            Assert.Null(chunks.GetNextChunk());
        }

        [Fact]
        public void EmptyFileIsStillSentOnce()
        {
            // An empty stream still counts as one part, of zero bytes, and only the read after it
            // returns null.
            var chunks = new ChunkedStream(new MemoryStream(), 8);
            Assert.Equal(1, chunks.GetNumberOfChunks());
            Assert.Equal(0, chunks.GetNextChunk().Length);
            Assert.Null(chunks.GetNextChunk());
        }
    }
}
