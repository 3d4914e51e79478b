/*
 * Wraps a login name and an entity id as a business object whose values live in the base class's
 * attribute collection, keyed by PendingAccessAttributes. Properties read through CastTo and write
 * through SetAttribute, and loading or saving goes through the data-access object that
 * GetDAInstance builds.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class PendingAccess : BusinessObject
    {
        #region Constructors
        public PendingAccess(Context context = null) : this(0, context) { }
        public PendingAccess(int internalId, Context context = null) : base(internalId, context) { }
        public PendingAccess(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
        #endregion


        #region Properties
        public string LoginName
        {
            // The stored attribute value is converted to string through CastTo on each read.
            get { return this.Attributes[PendingAccessAttributes.LoginName].CastTo<string>(); }
            set { SetAttribute(PendingAccessAttributes.LoginName, value, "LoginName"); }
        }

        public int EntityId
        {
            get { return this.Attributes[PendingAccessAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(PendingAccessAttributes.EntityId, value, "EntityId"); }
        }

        #endregion

        #region Override methods
        /// <summary>
        /// Each call builds a fresh DAPendingAccess bound to this object's Context.Storage, so
        /// Context must be set before data access.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAPendingAccess(this.Context.Storage);
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// Adds nothing beyond the base initialization.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }
        #endregion

        #region Debug methods
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and cached in m_logger for later reads.
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PendingAccess");

                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
        #endregion
    }
}
