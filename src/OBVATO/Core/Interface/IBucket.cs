/*
 * Declares a file store addressed by names relative to it. Files can be copied or moved to and
 * from local files or another IBucket, opened as streams, checked and deleted, and directories
 * managed. Every operation except the two stream openers returns a bool.
 */
using System.IO;

namespace OBVATO.Core.Interface
{
    public interface IBucket
    {
        bool CopyFromLocal(string localFileName, string relativeFileName);
        bool CopyToLocal(string relativeFileName, string localFileName);
        bool MoveFromLocal(string localFileName, string relativeFileName);
        bool MoveToLocal(string relativeFileName, string localFileName);
        /// <summary>
        /// One relative name serves for both buckets.
        /// </summary>
        bool MoveToBucket(string relativeFile, IBucket destinationBucket);
        bool CopyToBucket(string relativeFile, IBucket destinationBucket);

        Stream OpenRead(string relativeFile);
        Stream OpenWrite(string relativeFile);
        bool Exists(string relativeFileName);
        bool Delete(string relativeFileName);

        bool DeleteDirectory(string relativeName, bool recursive);
        bool CopyDirectory(string srcPath, string destPath);
        bool DirectoryExists(string relativeName);

        string Key { get; set; }
    }
}
