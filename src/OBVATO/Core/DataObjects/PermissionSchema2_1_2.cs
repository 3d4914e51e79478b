/*
 * Schema step for the "permission" area, following PermissionSchema2_1_1, with no Migrate
 * override; it only hands out the DAPermissionSchema2_1_2 object.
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
    public sealed class PermissionSchema2_1_2 : Schema
    {
        /// <summary>
        /// Backing field for Log, assigned on first access.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Takes its area name from the constant DAPermissionSchema2_1_0.c_name rather than from a
        /// literal.
        /// </summary>
        public PermissionSchema2_1_2()
            : base(DAPermissionSchema2_1_0.c_name)
        {
            this.AddParent("PermissionSchema2_1_1");
        }

        #region protected methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns this version's data-access object for the given storage.
            return new DAPermissionSchema2_1_2(storage);
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Creates the logger on the first read and keeps it.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema2_1_2");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
