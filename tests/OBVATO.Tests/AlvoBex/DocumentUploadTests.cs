using System;
using System.IO;
using AlvoBex.Client;
using OBVATO.Tests.Support;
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
            var chunks = new ChunkedStream(new MemoryStream(), 8);
            Assert.Equal(1, chunks.GetNumberOfChunks());
            Assert.Equal(0, chunks.GetNextChunk().Length);
            Assert.Null(chunks.GetNextChunk());
        }

        [Fact]
        public void AnUploadStopsAtAPartTheServiceRefuses()
        {
            int parts = 0;
            using (var server = new LocalHttpServer(call => call.Path == "/token"
                ? Tuple.Create(200, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\",\"expires_in\":3600,\"token_type\":\"bearer\"}")
                : Tuple.Create(200, ++parts == 1 ? "{\"Success\":false,\"Error\":\"Disk full\"}" : "{\"Success\":true,\"JaltetroDocId\":12}")))
            {
                var api = new AlvoBexClient(server.Url, server.Url);
                api.AuthenticationAPI.Login("marie", "s3cret", null);

                // Just over 8 MiB goes in two parts; the service refuses the first one.
                UploadResultViewModel result = api.UploadJaltetroDoc("12", "K12", new MemoryStream(new byte[8 * 1024 * 1024 + 1]));

                Assert.Equal("Disk full", result?.Error);
                Assert.Equal(1, parts);
            }
        }
    }
}
