/*
 * Imports a library packaged as a zip. The "Library.json" entry is extracted to memory,
 * deserialized, optionally validated, and imported inside a storage transaction by an importer
 * chosen from the library's type. Only when that succeeds are the archive's files passed to the
 * same importer. A missing entry or unreadable JSON leaves the result at C_RETVAL_UNEXPECTED.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator
{
    public class LibraryImport
    {
        public LibraryImport(Context context = null)
        {
            // Falls back to the current context when none is given.
            m_Context = context ?? Singleton<Contexts>.Instance.CurrentContext;
        }

        public Status ImportLibrary(string zipname, Func<Library_2_0, Status> validation = null)
        {
            var result = Status.C_RETVAL_UNEXPECTED;
            using (var zipFile = new Ionic.Zip.ZipFile(zipname, Encoding.UTF8))
            {
                var entryLibrary = zipFile.Entries.FirstOrDefault(x => x.FileName == c_LibraryFilename);
                if (entryLibrary != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        entryLibrary.Extract(ms);
                        // Extract leaves the position at the end, so the stream is rewound before
                        // it is read.
                        ms.Seek(0, SeekOrigin.Begin);
                        result = ImportData(ms, validation);
                    }
                    if (result == Status.C_RETVAL_OK)
                    {
                        // m_Importer is set during the data import, so files can only be imported
                        // after it.
                        result = m_Importer.ImportFiles(zipFile);
                    }
                }
            }
            return result;
        }

        private Status ImportData(Stream stream, Func<Library_2_0, Status> validation)
        {
            var result = Status.C_RETVAL_UNEXPECTED;
            var library = Library_2_0.Load(stream);
            if (library != null)
            {
                result = validation != null ? validation(library) : Status.C_RETVAL_OK;
                if (result == Status.C_RETVAL_OK)
                {
                    result = m_Context.Storage.Transaction(() => ImportLibrary(library), false);
                }
            }
            return result;
        }

        private Status ImportLibrary(Library_2_0 lib)
        {
            m_Importer = LibraryImporter.Create(lib, m_Context);
            return m_Importer.ImportData(lib);
        }

        private const string c_LibraryFilename = "Library.json";
        private Context m_Context;
        private LibraryImporter m_Importer;
    }
}
