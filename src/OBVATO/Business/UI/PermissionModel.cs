/*
 * Holds one permission row: a feature definition, the role's stored permission records for that
 * feature and four editable flags. The constructor works out which actions the definition allows
 * from its flag bits. It starts each allowed flag from GRANTED records with action id 1 read, 2
 * write, 3 add or 4 delete. ApplyAndSave writes the flags back: an allowed action finds or creates
 * a GRANTED record and saves it, and a disallowed one deletes any existing GRANTED record. It then
 * sets the records to null, so the collection model rebuilds rows after saving.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    class PermissionModel : JCCoreView
    {
        #region Attributes

        /// <summary>
        /// The stored permission records for this feature and role, set to null by ApplyAndSave.
        /// </summary>
        FeaturePermissionCollection Permissions;
        private FeaturePermissionDefinition m_Definition;
        private bool m_ReadAllowed;
        private bool m_WriteAllowed;
        private bool m_AddAllowed;
        private bool m_DeleteAllowed;

        #endregion

        #region Constructor

        /// <summary>
        /// The records are added while the tracker is paused. Each Available flag tests one bit of
        /// AvailableFlags, and each Allowed flag is true only when that action is available and
        /// some GRANTED record has its action id. For example, flags READ and WRITE plus a granted
        /// action 3 record leave AddAllowed false.
        /// </summary>
        public PermissionModel(FeaturePermissionDefinition definition, IEnumerable<FeaturePermission> permissions)
            : base(null)
        {
            Definition = definition;
            Permissions = new FeaturePermissionCollection(Contexts.Instance.CurrentContext);
            Permissions.Tracker.Pause();
            Permissions.AddRange(permissions);
            Permissions.Tracker.Resume();

            ReadAvailable = (definition.AvailableFlags & FeaturePermissionAvailability.READ) == FeaturePermissionAvailability.READ;
            WriteAvailable = (definition.AvailableFlags & FeaturePermissionAvailability.WRITE) == FeaturePermissionAvailability.WRITE;
            AddAvailable = (definition.AvailableFlags & FeaturePermissionAvailability.ADD) == FeaturePermissionAvailability.ADD;
            DeleteAvailable = (definition.AvailableFlags & FeaturePermissionAvailability.DELETE) == FeaturePermissionAvailability.DELETE;

            if (ReadAvailable)
                ReadAllowed = Permissions.Any(x => x.Access == FeaturePermissionAccess.GRANTED && x.ActionId == 1);
            if (WriteAvailable)
                WriteAllowed = Permissions.Any(x => x.Access == FeaturePermissionAccess.GRANTED && x.ActionId == 2);
            if (AddAvailable)
                AddAllowed = Permissions.Any(x => x.Access == FeaturePermissionAccess.GRANTED && x.ActionId == 3);
            if (DeleteAvailable)
                DeleteAllowed = Permissions.Any(x => x.Access == FeaturePermissionAccess.GRANTED && x.ActionId == 4);
        }
        #endregion

        #region Availability

        public bool ReadAvailable { get; set; }
        public bool WriteAvailable { get; set; }
        public bool AddAvailable { get; set; }
        public bool DeleteAvailable { get; set; }
        #endregion

        #region Permission Definition

        public FeaturePermissionDefinition Definition
        {
            get { return m_Definition; }
            set
            {
                if (m_Definition != value)
                {
                    m_Definition = value;
                    NotifyPropertyChanged("Definition");
                }
            }
        }
        #endregion

        #region Values

        public bool ReadAllowed
        {
            get { return m_ReadAllowed; }
            set
            {
                if (m_ReadAllowed != value)
                {
                    m_ReadAllowed = value;
                    NotifyPropertyChanged("ReadAllowed");
                }
            }
        }

        public bool WriteAllowed
        {
            get { return m_WriteAllowed; }
            set
            {
                if (m_WriteAllowed != value)
                {
                    m_WriteAllowed = value;
                    NotifyPropertyChanged("WriteAllowed");
                }
            }
        }

        public bool AddAllowed
        {
            get { return m_AddAllowed; }
            set
            {
                if (m_AddAllowed != value)
                {
                    m_AddAllowed = value;
                    NotifyPropertyChanged("AddAllowed");
                }
            }
        }

        public bool DeleteAllowed
        {
            get { return m_DeleteAllowed; }
            set
            {
                if (m_DeleteAllowed != value)
                {
                    m_DeleteAllowed = value;
                    NotifyPropertyChanged("DeleteAllowed");
                }
            }
        }
        #endregion

        #region ApplyAndSave

        /// <summary>
        /// Writes the write, read, delete and add actions in that order, each only when available.
        /// status starts true and is passed through, so one failure returns false while the
        /// remaining actions still run. Permissions is then set to null, so this method can run
        /// only once per instance.
        /// </summary>
        public bool ApplyAndSave(int roleId)
        {
            var status = true;
            FeaturePermission fp = null;

            if (WriteAvailable)
                status = SavePermission(fp, roleId, WriteAllowed, 2, status);
            if (ReadAvailable)
                status = SavePermission(fp, roleId, ReadAllowed, 1, status);
            if (DeleteAvailable)
                status = SavePermission(fp, roleId, DeleteAllowed, 4, status);
            if (AddAvailable)
                status = SavePermission(fp, roleId, AddAllowed, 3, status);

            Permissions = null;

            return status;
        }

        /// <summary>
        /// When the action is allowed, finds or creates a GRANTED record and saves it. When it is
        /// not, deletes the existing GRANTED record if there is one, and having none counts as
        /// success. Returns result unchanged unless the save or delete fails.
        /// </summary>
        private bool SavePermission(FeaturePermission fp, int roleId, bool permissionAllowed, int actionId, bool result)
        {
            if (permissionAllowed)
            {
                fp = GetPermission(roleId, actionId, true);
                if (fp.DoSave() != Status.OK)
                    result = false;
            }
            else
            {
                fp = GetPermission(roleId, actionId, false);
                if (fp != null && fp.DoDelete() != Status.OK)
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Only GRANTED records with the given action id are considered. A new record gets the
        /// role, the definition's feature id and GRANTED access, and is not added to Permissions.
        /// </summary>
        private FeaturePermission GetPermission(int roleId, int actionId, bool canCreate)
        {
            var result = Permissions.FirstOrDefault(x => x.Access == FeaturePermissionAccess.GRANTED && x.ActionId == actionId);
            if (result == null && canCreate)
            {
                result = new FeaturePermission(Contexts.Instance.CurrentContext);
                result.ActionId = actionId;
                result.FeatureId = Definition.FeatureId;
                result.RoleId = roleId;
                result.Access = FeaturePermissionAccess.GRANTED;
            }
            return result;
        }
        #endregion
    }
}
