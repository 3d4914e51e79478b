/*
 * Backs a login access tile with three actions: role (user profile) management, employee
 * management and user session management. The constructor asks the permission manager once for
 * each entity type whether the context could have write access, and it stores the answers. Each
 * command's can-execute reads the matching flag, and its execute method checks the flag again. The
 * tile grows wider with the number of granted rights. The session action puts a new session view
 * in the container and detaches it when the container closes.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCManageLoginAccessMenuModel : JCTileItemMenuModel
    {
        #region const
        /// <summary>
        /// Bounds, in span units, for TileWidthSpan.
        /// </summary>
        const int c_MinTileWidthSpan = 6;
        const int c_MaxTileWidthSpan = 9;
        #endregion
        #region variables
        /// <summary>
        /// The write action is the right tested for each entity type.
        /// </summary>
        private const int c_EditRight = BTFeaturePermission.Actions.Write;
        private bool m_CanManageEmployee = false;
        private bool m_CanManageUserProfile = false;
        private bool m_CanManageUserSession = false;
        private ICommand m_ManageUserProfileCommand;
        private ICommand m_ManageEmployeeCommand;
        private ICommand m_ManageUserSessionCommand;
        /// <summary>
        /// Session view from the latest session command run, replaced on each run.
        /// </summary>
        IndexedUserSessionCollectionView m_View;
        #endregion
        #region constructor
        public JCManageLoginAccessMenuModel(Context context, JCContainerManager containerManager = null) :
            base(BUIStrings.LoginAccessManagementTitle, context, containerManager)
        {
            // The three flags are computed here from the permission manager, at construction.
            this.CanManageEmployee = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Employee), c_EditRight, Context);
            this.CanManageUserProfile = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Role), c_EditRight, Context);
            this.CanManageUserSession = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(UserSession), c_EditRight, Context);

            TileControl = new JCManageLoginAccessTileControl
            {
                DataContext = this
            };
        }
        #endregion
        #region accessors
        /// <summary>
        /// Three spans per granted flag, clamped to 6..9. Zero flags give max(0, 6) = 6, one gives
        /// max(3, 6) = 6, two give 6, and three give min(9, 9) = 9.
        /// </summary>
        public int TileWidthSpan => Math.Min(Math.Max(new bool[] { this.CanManageEmployee, this.CanManageUserSession, this.CanManageUserProfile }.Count(x => x) * 3, c_MinTileWidthSpan), c_MaxTileWidthSpan);
        public Boolean CanManageUserProfile
        {
            get
            {
                return m_CanManageUserProfile;
            }
            set
            {
                m_CanManageUserProfile = value;
            }
        }
        public ICommand ManageUserProfileCommand
        {
            get
            {
                if (m_ManageUserProfileCommand == null)
                {
                    // Created once, on first read, like the other two commands.
                    m_ManageUserProfileCommand = new RelayCommand(ExecuteManageUserProfileCommand, CanExecuteManageUserProfileCommand);
                }

                return m_ManageUserProfileCommand;
            }
        }
        bool CanExecuteManageUserProfileCommand(object obj)
        {
            return this.CanManageUserProfile;
        }
        void ExecuteManageUserProfileCommand(object obj)
        {
            if (this.CanManageUserProfile)
            {
                RoleCollection roles = new RoleCollection(Context);
                Criteria c = new Criteria();
                // Roles whose SystemId is RestrictedUsers are left out of the dialog.
                c.Add(new Criterion(CoreLoginEntity.Role, RoleAttributes.SystemId, RoleSystemId.RestrictedUsers, Criterion.Operators.NOT_EQUAL));
                roles.Load(c);
                RoleCollectionModel roleCollection = new RoleCollectionModel(new ObservableItemCollection<Role>(roles), Context, null);
                roleCollection.ShowDialog();
            }
        }
        public Boolean CanManageEmployee
        {
            get
            {
                return this.m_CanManageEmployee;
            }
            set
            {
                m_CanManageEmployee = value;
            }
        }
        public ICommand ManageEmployeeCommand
        {
            get
            {
                if (m_ManageEmployeeCommand == null)
                {
                    m_ManageEmployeeCommand = new RelayCommand(ExecuteManageEmployeeCommand, CanExecuteManageEmployeeCommand);
                }

                return m_ManageEmployeeCommand;
            }
        }
        bool CanExecuteManageEmployeeCommand(object obj)
        {
            return this.CanManageEmployee;
        }
        void ExecuteManageEmployeeCommand(object obj)
        {
            if (this.CanManageEmployee)
            {
                EmployeeReportView employeeReport = new EmployeeReportView(null, Context, null, false);
                // InitializeAsync is started without being awaited, then the active filter is
                // switched on and the dialog opened modally.
                employeeReport.InitializeAsync();
                employeeReport.ExecuteToggleFilterActiveCommand(true);
                employeeReport.ShowDialog();
            }
        }


        public Boolean CanManageUserSession
        {
            get
            {
                return this.m_CanManageUserSession;
            }
            set
            {
                m_CanManageUserSession = value;
            }
        }
        public ICommand ManageUserSessionCommand
        {
            get
            {
                if (m_ManageUserSessionCommand == null)
                {
                    m_ManageUserSessionCommand = new RelayCommand(ExecuteManageUserSessionCommand, CanExecuteManageUserSessionCommand);
                }

                return m_ManageUserSessionCommand;
            }
        }
        bool CanExecuteManageUserSessionCommand(object obj)
        {
            return this.CanManageUserSession;
        }
        void ExecuteManageUserSessionCommand(object obj)
        {
            if (this.CanManageUserSession)
            {
                // A view from an earlier run is detached before it is replaced.
                if (m_View != null)
                {
                    m_View.DetachCollection();
                }
                m_View = new IndexedUserSessionCollectionView(Context, ContainerManager);
                m_View.Title = BUIStrings.UserSessionManagementTitle;
                // Unsubscribing first keeps repeated runs from attaching the handler twice. This
                // is a plain event subscription, not a weak one.
                ContainerManager.ContainerModel.OnContainerClosed -= ContainerModel_OnContainerClosed;
                ContainerManager.ContainerModel.OnContainerClosed += ContainerModel_OnContainerClosed;
                ContainerManager.SetContent(m_View.ControlView);

                // The view is placed in the container first, then its data is initialized
                // asynchronously.
                m_View.InitializeAsync();
            }
        }

        /// <summary>
        /// Leaves the subscription in place, and the next session command run resets it.
        /// </summary>
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            if (m_View != null)
            {
                m_View.DetachCollection();
            }
        }
        #endregion
    }
}
