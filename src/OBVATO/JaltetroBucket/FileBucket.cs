/*
 * Implements the bucket operations on a file system, rooted at the RootPath of a
 * FileBucketDefinition, using the Alphaleonis file and directory classes. GetCompleteName joins
 * each relative name to that root. Each operation that creates a target first makes its parent
 * directory through CreateDirectory. Most operations catch exceptions, log them and return false,
 * but Exists, OpenRead and OpenWrite let exceptions reach the caller. FileBucketFactoryRegister
 * ties the definition type's name to a factory that builds this bucket.
 */
using System;
using System.IO;
using Alphaleonis.Win32.Filesystem;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using File = Alphaleonis.Win32.Filesystem.File;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using Path = Alphaleonis.Win32.Filesystem.Path;


namespace OBVATO.JaltetroBucket
{
    public class FileBucket : BaseBucket
    {

        public FileBucket(BucketDefinition definition)
            : base(definition.Key)
        {
            // Only the definition's Key goes to the base class, and the file-specific settings
            // such as RootPath are kept here.
            m_Definition = definition.CastTo<FileBucketDefinition>();
        }

        public override bool CopyFromLocal(string localFileName, string relativeFileName)
        {
            bool result = false;

            try
            {
                // The parent directory is made before the copy because File.Copy does not create
                // missing folders.
                string completeName = GetCompleteName(relativeFileName);

                if (!CreateDirectory(completeName))
                {
                    throw new Exception("Unable to create directory!");
                }

                // The copy runs without overwrite, so an existing target file throws. That
                // exception is logged and the method returns false.
                File.Copy(localFileName, completeName);
                result = true;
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
                string completeName = GetCompleteName(relativeFileName);

                // Here the directory is made for the local destination, not for the bucket side.
                if (!CreateDirectory(localFileName))
                {
                    throw new Exception("Unable to create directory!");
                }

                File.Copy(completeName, localFileName);
                result = true;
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
                string completeName = GetCompleteName(relativeFileName);

                if (!CreateDirectory(completeName))
                {
                    throw new Exception("Unable to create directory!");
                }

                // Like the copy, the move throws if the destination already exists, and the method
                // then returns false.
                File.Move(localFileName, completeName);
                result = true;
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
                string completeName = GetCompleteName(relativeFileName);

                if (!CreateDirectory(localFileName))
                {
                    throw new Exception("Unable to create directory!");
                }

                File.Move(completeName, localFileName);
                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override bool Exists(string relativeFileName)
        {
            return File.Exists(GetCompleteName(relativeFileName));
        }

        public override bool Delete(string relativeFileName)
        {
            bool result = false;

            try
            {
                // The helper's own return value decides success. An exception from it is logged
                // and gives false.
                result = OBVATO.Utilities.Helpers.FileHelper.DeleteOrRetrySync(GetCompleteName(relativeFileName), 1000, 10);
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
                string completeName = GetCompleteName(relativeName);
                // A missing directory is not an error, and the call still returns true.
                if (Directory.Exists(completeName))
                {
                    Directory.Delete(completeName, recursive);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        public override Stream OpenRead(string relativeFileName)
        {
            // There is no catch here, so a missing file raises to the caller, who must dispose the
            // returned stream.
            return File.OpenRead(GetCompleteName(relativeFileName));
        }

        public override Stream OpenWrite(string relativeFileName)
        {
            string completeName = GetCompleteName(relativeFileName);

            // Unlike the bool methods, a failed directory creation throws here, because there is
            // no false to return.
            if (!CreateDirectory(completeName))
            {
                throw new Exception("Unable to create directory!");
            }

            return File.OpenWrite(completeName);
        }

        public override bool CopyDirectory(string srcPath, string destPath)
        {
            bool result = false;

            try
            {
                string srcCompleteName = GetCompleteName(srcPath);

                // A missing source returns false directly, without logging.
                if (!Directory.Exists(srcCompleteName))
                {
                    return false;
                }

                string destCompleteName = GetCompleteName(destPath);

                OBVATO.Utilities.Helpers.FileHelper.Copy(srcCompleteName, destCompleteName);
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
                result = Directory.Exists(GetCompleteName(relativeName));
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }

            return result;
        }

        private string GetCompleteName(string relativeFileName)
        {
            // Path.Combine keeps only the second part when it is rooted. For example, root D:\data
            // with sub\a.txt gives D:\data\sub\a.txt, but C:\a.txt stays C:\a.txt.
            return Path.Combine(m_Definition.RootPath, relativeFileName);
        }

        private bool CreateDirectory(string fileName)
        {
            bool result = false;

            try
            {
                // For D:\data\sub\a.txt this gives D:\data\sub. A bare name like a.txt gives an
                // empty result, which the next check treats as success.
                var dir = Path.GetDirectoryName(fileName);

                if (string.IsNullOrWhiteSpace(dir))
                {
                    // nothing to create.
                    return true;
                }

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
                    m_logger = Logger.GetLogger("FileBucket");
                }

                return m_logger;
            }
        }

        Logger m_logger;
        FileBucketDefinition m_Definition;

        #endregion Private Members
    }

    /// <summary>
    /// Registers the simple type name FileBucketDefinition as the key, together with a lambda that
    /// builds a FileBucket from a definition.
    /// </summary>
    public class FileBucketFactoryRegister : BucketFactoryRegister<FileBucket>
    {
        public FileBucketFactoryRegister()
            : base(typeof(FileBucketDefinition).Name, 
                   (bucketDef => 
                       {
                           return new FileBucket(bucketDef);
                       }))
        {
        }
    }

}
