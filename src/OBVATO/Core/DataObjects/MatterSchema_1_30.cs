/*
 * Schema step for the "matter" area, following MatterSchema_1_29, with no Migrate override; its
 * only version-specific part is the DAMatterSchema_1_30 object it returns.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mise à jour de la table Matter.
    /// </summary>
    public sealed class MatterSchema_1_30 : Schema
    {
        #region Private members

        /// <summary>
        /// Backing field for Log, assigned on the first read.
        /// </summary>
        private Logger m_logger;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Constructeur.
        /// </summary>
        public MatterSchema_1_30()
            : base("matter")
        {
            this.AddParent("MatterSchema_1_29");
        }

        #endregion Constructor

        #region protected methods

        /// <summary>
        /// Hands the caller the data-access object for this version, bound to the storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_30(storage);
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Creates the logger lazily and keeps the same instance for later reads.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_30");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
