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
    public sealed class IndexedCoreLoginSchema_1_1 : Schema
    {
        #region Constructors
        public IndexedCoreLoginSchema_1_1()
                : base("CoreLoginIndexed")
        {
            this.AddParent("IndexedCoreLoginSchema_1_0");
            this.AddDependency("CoreLoginSchema_1_34");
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
            return new DAIndexedCoreLoginSchema_1_1(storage);
        }
        
        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = Status.Success;

            using (LoggerHelper.CreateMethodLogger(Log, "Migrate"))
            {
                var context = new Context
                {
                    Storage = storage,
                    CurrentUserCode = "jcupdate",
                    Mode = ContextMode.Migration
                };

                result = BTUserSession.FixIndexedUserSessions(context, progress);
                if (result != Status.Success)
                {
                    return result;
                }
            }
            return result;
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
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedCoreLoginSchema_1_1");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Public Constants

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        public const string c_name = "CoreLoginIndexed";

        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
