/*
 * Declares versions 1.25 through 1.32 of the core login schema. Each takes its name from
 * CoreLoginSchema_1_1.c_name, so all eight share one schema name, and each names its predecessor
 * through AddParent. Every version returns its own data-access object and creates its logger
 * lazily. Only version 1.30 overrides Migrate. Under a migration-mode context, it deletes the
 * feature permissions loaded for feature id -727. It then creates one new -727 permission for each
 * permission of feature -703, copying the action, access and role.
 */
using OBVATO.Classes;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Exceptions;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// This is the newest core login version. Unlike the business classes, it declares no name
    /// constant of its own and reuses the one from version 1.1.
    /// </summary>
    public sealed class CoreLoginSchema_1_32 : Schema
    {
        #region Constructors

        /// <summary>
        /// Every core login version passes the same CoreLoginSchema_1_1.c_name, so a change to that
        /// constant renames the whole chain.
        /// </summary>
        public CoreLoginSchema_1_32()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.31. The link is by string, so it must match that class name
            // exactly.
            this.AddParent("CoreLoginSchema_1_31");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the 1.32 data-access object over the caller's storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_32(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger name carries the 1.32 suffix.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_32");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.31 has parent 1.30 and no migration of its own.
    /// </summary>
    public sealed class CoreLoginSchema_1_31 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_31()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.30, the only core login version here with a data migration.
            this.AddParent("CoreLoginSchema_1_30");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.31 data-access object for the given storage.
            return new DACoreLoginSchema_1_31(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_31");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.30 is the only core login version that changes data. It rebuilds the permissions
    /// of feature -727 from those of feature -703.
    /// </summary>
    public sealed class CoreLoginSchema_1_30 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_30()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.29.
            this.AddParent("CoreLoginSchema_1_29");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.30 data-access object for the given storage.
            return new DACoreLoginSchema_1_30(storage);
        }

        #endregion Methods

        #region Migrate methods

        /// <summary>
        /// Migrate builds its own Context over the storage it receives and runs two steps in a
        /// fixed order: first it clears feature -727, then it copies feature -703 into it.
        /// Reversing the steps would delete the copies just made.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Because the context wraps the storage passed in, every load, delete and save below
            // goes through that same storage.
            Context context = new Context()
            {
                Storage = storage
            };
            // The user code and migration mode are set before any collection is created, because
            // every collection and entity below is built from this context.
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // Fix migration
            FeaturePermissionCollection fps = new FeaturePermissionCollection(context);
            // Loads every feature permission whose FeatureId equals -727. The Delete call that
            // follows removes the loaded set, and its result is not part of the returned status.
            fps.Load(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, -727, Criterion.Operators.Equal));
            fps.Delete();

            // Add migration
            FeaturePermissionCollection fpsLogin = new FeaturePermissionCollection(context);
            // The source rows are all the permissions of feature -703. If there are none, the loop
            // runs zero times and the method returns success.
            fpsLogin.Load(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, -703, Criterion.Operators.Equal));
            foreach (FeaturePermission fp in fpsLogin)
            {
                // Each copy is a new entity, so the -703 rows stay as they were and only FeatureId
                // differs. For example, a source row with role 5, action 2 and its access value
                // yields a new row with role 5, action 2, the same access and feature -727.
                FeaturePermission fpMigration = new FeaturePermission(context);
                fpMigration.ActionId = fp.ActionId;
                fpMigration.Access = fp.Access;
                fpMigration.RoleId = fp.RoleId;
                fpMigration.FeatureId = -727;
                // A failed save on any row stops the loop and its status is returned.
                Status saveStatus = fpMigration.Save();
                if (saveStatus != Status.Success)
                {
                    return saveStatus;
                }
            }

            // This returns success once every individual save has succeeded.
            return Status.Success;
        }

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_30");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.29 has parent 1.28 and no migration.
    /// </summary>
    public sealed class CoreLoginSchema_1_29 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_29()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.28.
            this.AddParent("CoreLoginSchema_1_28");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.29 data-access object for the given storage.
            return new DACoreLoginSchema_1_29(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_29");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.28 has parent 1.27 and no migration.
    /// </summary>
    public sealed class CoreLoginSchema_1_28 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_28()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.27.
            this.AddParent("CoreLoginSchema_1_27");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.28 data-access object for the given storage.
            return new DACoreLoginSchema_1_28(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_28");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.27 has parent 1.26 and no migration.
    /// </summary>
    public sealed class CoreLoginSchema_1_27 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_27()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.26.
            this.AddParent("CoreLoginSchema_1_26");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.27 data-access object for the given storage.
            return new DACoreLoginSchema_1_27(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_27");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.26 has parent 1.25 and no migration.
    /// </summary>
    public sealed class CoreLoginSchema_1_26 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_26()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.25, the oldest core login class in this file.
            this.AddParent("CoreLoginSchema_1_25");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.26 data-access object for the given storage.
            return new DACoreLoginSchema_1_26(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_26");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.25 is the oldest core login version here. It links to 1.24 and has no migration.
    /// </summary>
    public sealed class CoreLoginSchema_1_25 : Schema
    {
        #region Constructors

        public CoreLoginSchema_1_25()
            : base(CoreLoginSchema_1_1.c_name)
        {
            // Links to version 1.24.
            this.AddParent("CoreLoginSchema_1_24");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.25 data-access object for the given storage.
            return new DACoreLoginSchema_1_25(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is cached per instance in m_logger, like in every other version.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_25");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }
}
