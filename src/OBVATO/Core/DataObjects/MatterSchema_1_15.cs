using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace OBVATO.Core.DataObjects
{
    public sealed class MatterSchema_1_15 : Schema
    {
        #region Constructors
        public MatterSchema_1_15()
                : base("matter")
        {
            this.AddParent("MatterSchema_1_14");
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
            return new DAMatterSchema_1_15(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            return BTIntervenor.SyncSystemIntervenorRoleDefs(context);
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
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_15");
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
