/*
 * Seeds the jaltetro file extension table with icon names as a migration step. After the base
 * migration succeeds, it builds unsaved JaltetroFileExtension objects through CreateFileExtension,
 * one for each lower-case extension written without a leading dot. It then saves them in list
 * order. Several extensions share one icon; for example, six spreadsheet extensions all map to
 * FileTypeXLSIcon. CreateFileExtension is internal and static, and JaltetroSchema_1_22 calls it to
 * add the url extension in the same way.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class JaltetroSchema_1_20 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public JaltetroSchema_1_20() : base("jaltetro") { AddParent("JaltetroSchema_1_19"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAJaltetroSchema_1_20(storage); }

        protected override Status Migrate(DbStorage storage, OBVATO.Core.Types.IJCProgress progress)
        {
            // The base migration runs first. If it fails, no extension object is created and its
            // status is returned unchanged.
            var status = base.Migrate(storage, progress);
            if (status != Status.Success) return status;

            // Every extension object below is built with this context, which carries the migration
            // user code and the Migration mode.
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // All 53 objects are built before the first save, so nothing is written while the list
            // is being filled. The first argument is the extension name, and the second is the
            // icon name.
            var list = new List<JaltetroFileExtension>() {
                CreateFileExtension(context, "xlsx", "FileTypeXLSIcon"),
                CreateFileExtension(context, "xls", "FileTypeXLSIcon"),
                CreateFileExtension(context, "xlt", "FileTypeXLSIcon"),
                CreateFileExtension(context, "xlsm", "FileTypeXLSIcon"),
                CreateFileExtension(context, "xltm", "FileTypeXLSIcon"),
                CreateFileExtension(context, "xltx", "FileTypeXLSIcon"),
                CreateFileExtension(context, "csv", "FileTypeCSVIcon"),
                CreateFileExtension(context, "docx", "FileTypeWordIcon"),
                CreateFileExtension(context, "doc", "FileTypeWordIcon"),
                CreateFileExtension(context, "docm", "FileTypeWordIcon"),
                CreateFileExtension(context, "dotx", "FileTypeWordIcon"),
                CreateFileExtension(context, "dot", "FileTypeWordIcon"),
                CreateFileExtension(context, "dotm", "FileTypeWordIcon"),
                CreateFileExtension(context, "pptx", "FileTypePPTIcon"),
                CreateFileExtension(context, "ppt", "FileTypePPTIcon"),
                CreateFileExtension(context, "pptm", "FileTypePPTIcon"),
                CreateFileExtension(context, "potx", "FileTypePPTIcon"),
                CreateFileExtension(context, "potm", "FileTypePPTIcon"),
                CreateFileExtension(context, "pot", "FileTypePPTIcon"),
                CreateFileExtension(context, "ppsx", "FileTypePPTIcon"),
                CreateFileExtension(context, "ppsm", "FileTypePPTIcon"),
                CreateFileExtension(context, "pps", "FileTypePPTIcon"),
                CreateFileExtension(context, "txt", "FileTypeTextIcon"),
                CreateFileExtension(context, "pdf", "FileTypePDFIcon"),
                CreateFileExtension(context, "msg", "FileTypeEmailIcon"),
                CreateFileExtension(context, "png", "FileTypeImageIcon"),
                CreateFileExtension(context, "jpg", "FileTypeImageIcon"),
                CreateFileExtension(context, "gif", "FileTypeImageIcon"),
                CreateFileExtension(context, "ai", "FileTypeImageIcon"),
                CreateFileExtension(context, "psd", "FileTypeImageIcon"),
                CreateFileExtension(context, "mp4", "FileTypeVideoIcon"),
                CreateFileExtension(context, "mov", "FileTypeVideoIcon"),
                CreateFileExtension(context, "avi", "FileTypeVideoIcon"),
                CreateFileExtension(context, "m4v", "FileTypeVideoIcon"),
                CreateFileExtension(context, "wmv", "FileTypeVideoIcon"),
                CreateFileExtension(context, "wav", "FileTypeAudioIcon"),
                CreateFileExtension(context, "acc", "FileTypeAudioIcon"),
                CreateFileExtension(context, "mp3", "FileTypeAudioIcon"),
                CreateFileExtension(context, "flac", "FileTypeAudioIcon"),
                CreateFileExtension(context, "mpa", "FileTypeAudioIcon"),
                CreateFileExtension(context, "wpl", "FileTypeAudioIcon"),
                CreateFileExtension(context, "zip", "FileTypeZipIcon"),
                CreateFileExtension(context, "7z", "FileTypeZipIcon"),
                CreateFileExtension(context, "rar", "FileTypeZipIcon"),
                CreateFileExtension(context, "z", "FileTypeZipIcon"),
                CreateFileExtension(context, "rpm", "FileTypeZipIcon"),
                CreateFileExtension(context, "pkg", "FileTypeZipIcon"),
                CreateFileExtension(context, "dev", "FileTypeZipIcon"),
                CreateFileExtension(context, "arj", "FileTypeZipIcon"),
                CreateFileExtension(context, "taz", "FileTypeZipIcon"),
                CreateFileExtension(context, "gz", "FileTypeZipIcon"),
                CreateFileExtension(context, "xml", "FileTypeXMLIcon"),
                CreateFileExtension(context, "html", "FileTypeWebIcon"),
            };

            // Saves run in list order and stop at the first failure, which returns that failing
            // status. This method does nothing to undo the extensions saved before that point.
            foreach (var item in list) 
            {
                status = item.Save();
                if (status != Status.Success) return status;
            }

            // Reached only after every one of the 53 saves has returned Success.
            return status;
        }

        /// <summary>
        /// Shared with JaltetroSchema_1_22. The object is only built here and is saved by the caller.
        /// The icon name is written to both File and DefaultFile.
        /// </summary>
        internal static JaltetroFileExtension CreateFileExtension(Context context, string name, string file) 
        {
            // Each call builds a new object without looking for an existing extension with the
            // same Name. File and DefaultFile start with the same icon name.
            return new JaltetroFileExtension(context) {
                Name = name,
                File = file,
                DefaultFile = file
            };
        }

        private OBVATO.Utilities.Logging.Logger Log 
        {
            get 
            {
                // Created on first read and then cached in m_logger, under this class's full name.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_20");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
