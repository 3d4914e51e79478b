/*
 * Schema step for the "permission" area, after PermissionSchema_1_35, whose migration grants one
 * property feature permission to the invited-users roles. It loads roles whose SystemId equals
 * RoleSystemId.InvitedUsers, adds permission id -909 to each through BTRole and saves each role.
 * With no such role nothing is written, and Success is returned whenever it completes.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mise à jour de la table Permission.
    /// </summary>
    public sealed class PermissionSchema_1_36 : Schema
    {
        /// <summary>
        /// Backing field for Log, set on first use.
        /// </summary>
        private Logger m_logger;

        public PermissionSchema_1_36()
            : base("permission")
        {
            this.AddParent("PermissionSchema_1_35");
        }

        #region protected methods

        /// <summary>
        /// Returns this version's data-access object, bound to the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_36(storage);
        }

        /// <summary>
        /// Runs under a migration context with user code "jcupdate"; role save results do not
        /// affect ret.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status ret = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            RoleCollection roles = new RoleCollection(context);
            roles.Load(new Criterion(CoreLoginEntity.Role, RoleAttributes.SystemId, RoleSystemId.InvitedUsers, Criterion.Operators.Equal), 0, 0);
            if (roles.Count > 0)
            {
                // A single-element array, so exactly this one id is added to each role.
                int[] jcPropertyPermissionIds = { -909 };
                foreach (Role role in roles)
                {
                    BTRole.AddPropertyFeaturePermissionToRole(role, jcPropertyPermissionIds, context);
                    // Each role is saved right after its permission is added.
                    role.Save();
                }
            }

            return ret;
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Builds the logger lazily and keeps it.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_36");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
