/*
 * Abstract base for buckets of files addressed by relative names. Subclasses supply the storage
 * operations, and this class builds identity and cross-bucket transfer on top of them. Buckets
 * compare equal by Key. Copying streams a file from OpenRead into the destination's OpenWrite
 * under the same relative name. Moving is a copy followed by Delete, and copy failures are logged
 * and returned as false rather than thrown.
 */
using OBVATO.Core.Interface;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.IO;

namespace OBVATO.JaltetroBucket
{
    public abstract class BaseBucket : IBucket
    {
        private string m_Key;

        // Property to retrieve logger object
        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused on later calls.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("BaseBucket");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #region Abstract members

        public abstract bool CopyFromLocal(string localFileName, string relativeFileName);
        public abstract bool CopyToLocal(string relativeFileName, string localFileName);
        public abstract bool MoveFromLocal(string localFileName, string relativeFileName);
        public abstract bool MoveToLocal(string relativeFileName, string localFileName);
        public abstract bool Exists(string relativeFileName);
        public abstract bool Delete(string relativeFileName);
        public abstract bool DeleteDirectory(string relativeName, bool recursive);
        public abstract bool CopyDirectory(string srcPath, string destPath);
        public abstract bool DirectoryExists(string relativeName);
        public abstract Stream OpenRead(string relativeFile);
        public abstract Stream OpenWrite(string relativeFile);
        #endregion

        public BaseBucket(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Subclass type is ignored, so buckets of different kinds with equal keys count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BaseBucket))
                return false;

            return Key.Equals(obj.CastTo<BaseBucket>().Key);
        }

        /// <summary>
        /// Hashing uses Key just as Equals does, so Key should not change while the bucket sits in
        /// a hash set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public bool MoveToBucket(string relativeFile, IBucket destinationBucket)
        {
            bool ret = CopyToBucket(relativeFile, destinationBucket);

            // Delete runs only after a successful copy, so a failed copy leaves the source intact.
            // If Delete fails, the file remains in both buckets and false is returned.
            if (ret)
                ret = Delete(relativeFile);

            return ret;
        }

        public bool CopyToBucket(string relativeFile, IBucket destinationBucket)
        {
            bool ret = false;

            try
            {
                // The destination stream is disposed before the source. An exception from opening
                // or copying skips the assignment to true.
                using (Stream srcStream = this.OpenRead(relativeFile))
                {
                    using (Stream destStream = destinationBucket.OpenWrite(relativeFile))
                    {
                        srcStream.CopyTo(destStream);
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return ret;
        }

        #region Public properties
        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        #endregion
    }
}
