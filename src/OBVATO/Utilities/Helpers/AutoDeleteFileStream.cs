using System;
using System.IO;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// A read stream over a temporary file that it owns: the file is deleted when the stream is disposed.
    /// </summary>
    public class AutoDeleteFileStream : FileStream
    {
        private readonly string m_Path;

        public AutoDeleteFileStream(string path)
            : base(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete)
        {
            m_Path = path;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                if (File.Exists(m_Path))
                    File.Delete(m_Path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
