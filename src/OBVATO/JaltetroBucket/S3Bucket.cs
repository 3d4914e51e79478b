/*
 * Implements the same bucket operations against an S3 store described by an S3BucketDefinition
 * (service URL, key pair, bucket name, root path), using the AWS SDK. GetCompleteName prefixes
 * relative names with RootPath and a backslash, and EncodeKey then turns backslashes into slashes
 * to form the object key. Most calls build a fresh client from GetS3Client and dispose it
 * afterwards. OpenRead and OpenWrite instead hand their client to the returned S3FileStream.
 * Folders are handled through S3DirectoryInfo. The move operations call the copy methods and then
 * delete the source, and most failures are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon;
using System.IO;
using Amazon.Runtime;

namespace OBVATO.JaltetroBucket
{
    public class S3Bucket : BaseBucket
    {
        public S3Bucket(BucketDefinition definition)
            : base(definition.Key)
        {
            m_Definition = definition.CastTo<S3BucketDefinition>();
        }

        public override bool CopyFromLocal(string localFileName, string relativeFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeFileName);
                    // The parent folder is ensured before uploading. If that fails, the method
                    // returns false without uploading, and the using block still disposes the
                    // client.
                    if (!CreateDirectory(client, completeName))
                    {
                        return result;
                    }

                    using (var transferUtility = new TransferUtility(client))
                    {
                        // PartSize shares the constant defined on S3FileStream, and
                        // TransferUtility splits large uploads into parts of that size.
                        var request = new TransferUtilityUploadRequest
                        {
                            BucketName = m_Definition.BucketName,
                            Key = EncodeKey(completeName),
                            FilePath = localFileName,
                            PartSize = S3FileStream.PARTSIZE
                        };

                        transferUtility.Upload(request);
                    }
                     result = true;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool CopyToLocal(string relativeFileName, string localFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    // Only the local parent folder is made here, and the download then writes the
                    // file at FilePath.
                    if (!CreateLocalDirectory(localFileName))
                    {
                        return result;
                    }

                    string completeName = GetCompleteName(relativeFileName);

                    using (TransferUtility transferUtility = new TransferUtility(client))
                    {
                        TransferUtilityDownloadRequest request = new TransferUtilityDownloadRequest()
                        {
                            BucketName = m_Definition.BucketName,
                            Key = EncodeKey(completeName),
                            FilePath = localFileName
                        };

                        transferUtility.Download(request);
                    }

                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool MoveFromLocal(string localFileName, string relativeFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeFileName);

                    if (!CreateDirectory(client, completeName))
                    {
                        return result;
                    }

                    // The upload goes through CopyFromLocal, which opens its own client. The local
                    // file is deleted only after that returns true, so a failed upload leaves the
                    // source in place.
                    if (!CopyFromLocal(localFileName, relativeFileName))
                    {
                        return result;
                    }
                    System.IO.File.Delete(localFileName);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool MoveToLocal(string relativeFileName, string localFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    if (!CreateLocalDirectory(localFileName))
                    {
                        return result;
                    }

                    string completeName = GetCompleteName(relativeFileName);
                    // The object is removed only after a successful download. Delete's return
                    // value is not checked, so this reports true once the download succeeds.
                    if (!CopyToLocal(relativeFileName, localFileName))
                    {
                        return result;
                    }
                    Delete(relativeFileName);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool Exists(string relativeFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeFileName);
                    // Sends a metadata request for the key. Any exception, including a not-found
                    // response wrapped by .Result, is swallowed and read as false, with nothing
                    // logged.
                    var request = new GetObjectMetadataRequest()
                    {
                        BucketName = m_Definition.BucketName,
                        Key = EncodeKey(completeName)
                    };

                    ((Amazon.Runtime.Internal.IAmazonWebServiceRequest)request).AddBeforeRequestHandler(FileIORequestEventHandler);

                    // Blocking on .Result means reaching the next line implies the object exists.
                    var response = client.GetObjectMetadataAsync(request).Result;
                    result = true;
                }

            }
            catch
            {
                //not good.
            }

            return result;
        }

        public override bool Delete(string relativeFileName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeFileName);
                    // Exists runs first, with its own client. A missing key skips the delete
                    // request and still counts as success.
                    if (Exists(relativeFileName))
                    {
                        var request = new DeleteObjectRequest()
                        {
                            BucketName = m_Definition.BucketName,
                            Key = EncodeKey(completeName)
                        };

                        ((Amazon.Runtime.Internal.IAmazonWebServiceRequest)request).AddBeforeRequestHandler(FileIORequestEventHandler);

                        var response = client.DeleteObjectAsync(request).Result;
                    }

                    result = true;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool DeleteDirectory(string relativeName, bool recursive)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeName);

                    // As in Delete, a missing folder still returns true.
                    S3DirectoryInfo dir = new S3DirectoryInfo(client, m_Definition.BucketName, completeName);
                    if (dir.Exists)
                    {
                        dir.Delete(recursive);
                    }

                    result = true;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override Stream OpenRead(string relativeFileName)
        {
            // The client is not disposed here, because it is passed to the S3FileStream together
            // with the encoded key.
            AmazonS3Client client = GetS3Client();
            string completeName = GetCompleteName(relativeFileName);

            return new S3FileStream(client, m_Definition.BucketName,
                                    EncodeKey(completeName), FileMode.Open, FileAccess.Read);
        }

        public override Stream OpenWrite(string relativeFileName)
        {
            AmazonS3Client client = GetS3Client();
            string completeName = GetCompleteName(relativeFileName);

            // Opens with OpenOrCreate and write access. Unlike the upload methods, no parent
            // folder is created first.
            return new S3FileStream(client, m_Definition.BucketName,
                                    EncodeKey(completeName), FileMode.OpenOrCreate, FileAccess.Write);
        }

        public override bool CopyDirectory(string srcPath, string destPath)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeSrcPath = GetCompleteName(srcPath);
                    S3DirectoryInfo srcDir = new S3DirectoryInfo(client, m_Definition.BucketName, completeSrcPath);
                    
                    // A missing source counts as success here, while FileBucket returns false for
                    // the same case.
                    if (!srcDir.Exists)
                    {
                        return true;
                    }

                    string completeDestPath = GetCompleteName(destPath);
                    S3DirectoryInfo destDir = new S3DirectoryInfo(client, m_Definition.BucketName, completeDestPath);
                    // The destination folder is created before the source folder is copied into
                    // it.
                    destDir.Create();

                    srcDir.CopyTo(destDir);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool DirectoryExists(string relativeName)
        {
            bool result = false;

            try
            {
                using (AmazonS3Client client = GetS3Client())
                {
                    string completeName = GetCompleteName(relativeName);
                    S3DirectoryInfo dir = new S3DirectoryInfo(client, m_Definition.BucketName, completeName);
                    result = dir.Exists;
                }
            
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        #region Private Members Function

        AmazonS3Client GetS3Client()
        {
            // Builds a new client on each call, configured only with ServiceURL and the stored key
            // pair, so nothing is cached between operations.
            AmazonS3Config s3Config = new AmazonS3Config() { ServiceURL = m_Definition.ServiceURL };
            AmazonS3Client client = new AmazonS3Client(m_Definition.AccessKeyId,
                                                       m_Definition.AccessKeySecret,
                                                       s3Config);

            return client;
        }

        bool CreateDirectory(AmazonS3Client client, string fileName)
        {
            bool result = false;

            try
            {
                // For root\sub\a.txt this gives root\sub. A name with no folder part gives an
                // empty string, which is treated as success.
                string directory = GetDirectory(fileName);

                if (string.IsNullOrWhiteSpace(directory))
                {
                    // nothing to create.
                    return true;
                }

                S3DirectoryInfo dir = new S3DirectoryInfo(client, m_Definition.BucketName, directory);

                if (!dir.Exists)
                {
                    dir.Create();
                }

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        bool CreateLocalDirectory(string localFileName)
        {
            bool result = false;

            try
            {
                // There is no empty check here. For a bare name like a.txt, dir is empty, so
                // CreateDirectory throws. That is logged, returns false, and the caller then skips
                // the transfer.
                var dir = Path.GetDirectoryName(localFileName);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        string GetDirectory(string fileName)
        {
            // Both backslash and slash count as separators. An index of -1 (no separator) or 0 (a
            // leading one, as in \a.txt) means there is no folder.
            int lastBackSlash = fileName.LastIndexOfAny(new char[] { '\\', '/' });

            if (lastBackSlash == -1 ||
                lastBackSlash == 0)
            {
                return string.Empty;
            }

            return fileName.Substring(0, lastBackSlash);
        }

        string GetCompleteName(string relativeFileName)
        {
            return string.IsNullOrWhiteSpace(m_Definition.RootPath) ?
                relativeFileName :
                m_Definition.RootPath + "\\" + relativeFileName;
        }

        string EncodeKey(string key)
        {
            // S3 keys use a slash as the folder separator, so every backslash becomes a slash, and
            // existing slashes are kept.
            return key.Replace('\\', '/');
        }

        /// <summary>
        /// Attached before the Exists and Delete requests, this appends " FileIO" to the outgoing
        /// User-Agent header. Event arguments of any other type are ignored.
        /// </summary>
        void FileIORequestEventHandler(object sender, RequestEventArgs args)
        {
            WebServiceRequestEventArgs wsArgs = args as WebServiceRequestEventArgs;

            if (wsArgs != null)
            {
                string userAgent = wsArgs.Headers["User-Agent"];
                wsArgs.Headers["User-Agent"] = userAgent + " FileIO";
            }
        }

        #endregion Private Members Function

        #region Private Members

        /// <summary>
        /// The logger is created on first use and then reused.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("S3Bucket");
                }

                return m_logger;
            }
        }

        Logger m_logger;
        S3BucketDefinition m_Definition;

        #endregion Private Members
    }

    /// <summary>
    /// Registers the simple type name S3BucketDefinition as the key, together with a lambda that
    /// builds an S3Bucket from a definition.
    /// </summary>
    public class S3BucketFactoryRegister : BucketFactoryRegister<S3Bucket>
    {
        public S3BucketFactoryRegister()
            : base(typeof(S3BucketDefinition).Name,
                   (bucketDef =>
                   {
                       return new S3Bucket(bucketDef);
                   }))
        {
        }
    }
}
