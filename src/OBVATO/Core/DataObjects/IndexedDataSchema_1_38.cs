using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_38 : Schema
    {
        #region Constructors
        public IndexedDataSchema_1_38()
                : base("indexed_data")
        {
            this.AddParent("IndexedDataSchema_1_37");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_38(storage);
        }

        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            return Status.Success;
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_38");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
