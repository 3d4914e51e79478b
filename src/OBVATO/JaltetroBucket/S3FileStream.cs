/*
 * Wraps one S3 object as a non-seekable Stream that is open either to read or to write, never
 * both. For reading, the constructor sends GetObject, and reads pass straight to the response
 * stream while the returned bytes are counted. For writing, bytes go to a local temporary file,
 * and Dispose uploads that file through TransferUtility and then deletes it. Nothing reaches S3
 * until the stream is disposed.
 */
using System;
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;

namespace OBVATO.JaltetroBucket
{
    /// <summary>
    /// A stream over one object of an S3 bucket, for S3Bucket.OpenRead / OpenWrite. Read: the
    /// object's content as S3 sends it (forward only). Write: the content is kept in a temporary
    /// file and uploaded in parts of PARTSIZE bytes when the stream is disposed. The stream owns
    /// the client: disposing the stream disposes it.
    /// </summary>
    public class S3FileStream : Stream
    {
        /// <summary>
        /// Size of the parts of a multipart upload (5 MiB, the smallest part S3 accepts).
        /// </summary>
        public const long PARTSIZE = 5 * 1024 * 1024;

        private readonly AmazonS3Client m_Client;
        private readonly string m_BucketName;
        private readonly string m_Key;
        private readonly FileAccess m_Access;
        private readonly GetObjectResponse m_Response;
        private readonly string m_TempFileName;
        private readonly Stream m_Inner;
        /// <summary>
        /// Bytes returned by Read so far; Position reports this value in read mode.
        /// </summary>
        private long m_ReadPosition;
        private bool m_Disposed;

        public S3FileStream(AmazonS3Client client, string bucketName, string key, FileMode mode, FileAccess access)
        {
            m_Client = client ?? throw new ArgumentNullException(nameof(client));
            m_BucketName = bucketName;
            m_Key = key;
            m_Access = access;

            if (access == FileAccess.Read)
            {
                // The request is sent here, so a missing object or a failed request throws from
                // the constructor.
                m_Response = client.GetObject(new GetObjectRequest { BucketName = bucketName, Key = key });
                m_Inner = m_Response.ResponseStream;
            }
            else if (access == FileAccess.Write)
            {
                m_TempFileName = Path.GetTempFileName();
                m_Inner = new FileStream(m_TempFileName, FileMode.Create, FileAccess.ReadWrite);
                // Any other write mode starts from an empty temp file, so the upload replaces the
                // object with only the bytes written.
                if (mode == FileMode.Append)
                {
                    // Append keeps what the object already holds.
                    using (GetObjectResponse existing = client.GetObject(new GetObjectRequest { BucketName = bucketName, Key = key }))
                    {
                        existing.ResponseStream.CopyTo(m_Inner);
                    }
                }
            }
            else
            {
                throw new ArgumentException("An S3 object is opened either to read or to write.", nameof(access));
            }
        }

        public override bool CanRead => !m_Disposed && m_Access == FileAccess.Read;

        public override bool CanSeek => false;

        public override bool CanWrite => !m_Disposed && m_Access == FileAccess.Write;

        /// <summary>
        /// In read mode this is the ContentLength S3 reported, not the bytes read so far; in write
        /// mode it is the temp file's current size, including any appended content.
        /// </summary>
        public override long Length => m_Access == FileAccess.Read ? m_Response.ContentLength : m_Inner.Length;

        public override long Position
        {
            get { return m_Access == FileAccess.Read ? m_ReadPosition : m_Inner.Position; }
            set { throw new NotSupportedException("An S3 stream cannot seek."); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!CanRead) throw new NotSupportedException("The stream is not open to read.");
            int read = m_Inner.Read(buffer, offset, count);
            m_ReadPosition += read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite) throw new NotSupportedException("The stream is not open to write.");
            m_Inner.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            // In write mode this only reaches the temp file; nothing is sent to S3 before Dispose.
            if (CanWrite)
                m_Inner.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("An S3 stream cannot seek.");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("An S3 stream cannot seek.");
        }

        protected override void Dispose(bool disposing)
        {
            // m_Disposed is set before the upload, so a second Dispose call, even after a failed
            // upload, does nothing more.
            if (!m_Disposed && disposing)
            {
                m_Disposed = true;
                try
                {
                    if (m_Access == FileAccess.Write)
                    {
                        // The temp file is closed first so that its content is fully written
                        // before the upload reads it by path.
                        m_Inner.Dispose();
                        using (var transferUtility = new TransferUtility(m_Client))
                        {
                            transferUtility.Upload(new TransferUtilityUploadRequest
                            {
                                BucketName = m_BucketName,
                                Key = m_Key,
                                FilePath = m_TempFileName,
                                PartSize = PARTSIZE
                            });
                        }
                    }
                    else
                    {
                        m_Response.Dispose();
                    }
                }
                finally
                {
                    // Runs even when the upload throws, so the temp file is removed and the client
                    // disposed either way, while the exception still propagates.
                    if (m_TempFileName != null && File.Exists(m_TempFileName))
                        File.Delete(m_TempFileName);
                    m_Client.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
