using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Mail;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class JaltetroSchema_1_22 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public JaltetroSchema_1_22() : base("jaltetro") { AddParent("JaltetroSchema_1_21"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAJaltetroSchema_1_22(storage); }

        /// <summary>
        /// Migrate to this version. The version's creation has already been planned and previous versions upgraded.
        /// </summary>
        /// <param name="storage">The DB Server.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>The status of the operation</returns>
        protected override Status Migrate(DbStorage storage, OBVATO.Core.Types.IJCProgress progress)
        {
            // The base migration runs first. If it fails, no icons are saved.
            var status = base.Migrate(storage, progress);
            if (status != Status.Success) return status;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // This reuses the 1_20 factory so the new row gets the same shape, with the file and
            // default file both set to the icon name.
            var list = new List<JaltetroFileExtension>();
            list.Add(JaltetroSchema_1_20.CreateFileExtension(context, "url", "FileTypeUrlIcon"));

            foreach (var item in list)
            {
                // Saving stops at the first failure and returns that status, so any rows saved
                // before it stay saved.
                status = item.Save();
                if (status != Status.Success) return status;
            }

            return status;
        }

        private Logger Log 
        {
            get 
            {
                // This is the logger name of JaltetroSchema_1_21, not of this class, so log entries
                // from here appear under that name.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_21");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
