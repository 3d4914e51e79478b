using System;
using System.Collections.Generic;
using System.IO;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Hands out temporary file names in one folder of the user's temp folder, and deletes the
    /// files it handed out that still exist when the process ends. Used as
    /// Singleton&lt;TempFileManager&gt;.Instance.
    /// </summary>
    public class TempFileManager
    {
        private readonly String m_Folder;
        private readonly List<String> m_Files = new List<String>();

        private TempFileManager()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "OBVATO");
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => DeleteFiles();
        }

        /// <summary>
        /// A new name in the temp folder; no file is created.
        /// </summary>
        public String GetTempFileName()
        {
            Directory.CreateDirectory(m_Folder);
            String fileName = Path.Combine(m_Folder, Guid.NewGuid().ToString("N") + ".tmp");
            lock (m_Files)
            {
                m_Files.Add(fileName);
            }
            return fileName;
        }

        private void DeleteFiles()
        {
            lock (m_Files)
            {
                foreach (String fileName in m_Files)
                {
                    try
                    {
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                    }
                    catch (IOException)
                    {
                        // still in use: left to the system's temp cleaning
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
                m_Files.Clear();
            }
        }
    }
}
