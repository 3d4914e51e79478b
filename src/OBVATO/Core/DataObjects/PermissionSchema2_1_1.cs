/*
 * Schema step for the "permission" area, following PermissionSchema2_1_0, with no Migrate
 * override; its version-specific part is the DAPermissionSchema2_1_1 object it returns.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mise à jour de la table Permission.
    /// </summary>
    public sealed class PermissionSchema2_1_1 : Schema
    {
        /// <summary>
        /// Backing field for Log, filled on the first read.
        /// </summary>
        private Logger m_logger;

        public PermissionSchema2_1_1()
            : base("permission")
        {
            this.AddParent("PermissionSchema2_1_0");
        }

        #region protected methods

        /// <summary>
        /// Returns the data-access object for this version, created on the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema2_1_1(storage);
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Builds the logger lazily and returns the same instance afterwards.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema2_1_1");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
