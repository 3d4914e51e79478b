/*
 * Schema step for the "permission" area, following PermissionSchema_1_36, with no Migrate
 * override; it only supplies DAPermissionSchema_1_37 for the given storage.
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
    public sealed class PermissionSchema_1_37 : Schema
    {
        /// <summary>
        /// Backing field for Log, assigned on the first read.
        /// </summary>
        private Logger m_logger;

        public PermissionSchema_1_37()
            : base("permission")
        {
            this.AddParent("PermissionSchema_1_36");
        }

        #region protected methods

        /// <summary>
        /// Returns the data-access object for this version, created on the storage passed in.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_37(storage);
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Creates the logger on first use and returns the same instance afterwards.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_37");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
