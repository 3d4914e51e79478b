/*
 * Shows and edits one role's feature permissions as a sortable, filterable grid in a modal window.
 * Assigning Role in the constructor builds one PermissionModel row per feature definition that has
 * available flags and passes the license check. For an ordinary role, each row starts from the
 * role's stored grants; for the system administrator role, every flag is granted. Apply commands
 * copy one row's flag to the other selected rows and set IsDirty. Save writes every row inside a
 * storage transaction and then closes the window or reloads, and Cancel reloads from storage. The
 * apply, save and cancel commands are disabled in consultation-only mode, and Save and Cancel also
 * need IsDirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Grid model over PermissionModel rows for a single role. The base view starts with an empty
    /// collection, which BuildPermissionCollection replaces.
    /// </summary>
    class PermissionCollectionModel : JCCollectionView
    {
        #region Attributes

        /// <summary>
        /// Filled on the first read of IsModeConsultationOnly; null means it has not been evaluated
        /// yet.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        private Role m_Role;
        /// <summary>
        /// Set by the apply commands and cleared by Cancel or by a save that keeps the window open;
        /// Save and Cancel are enabled only while it is true.
        /// </summary>
        private bool m_IsDirty;

        private ICommand m_ApplyReadAllowedCommand;
        private ICommand m_ApplyWriteAllowedCommand;
        private ICommand m_ApplyAddAllowedCommand;
        private ICommand m_ApplyDeleteAllowedCommand;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_SendToReportCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The role's context goes to the base view first. Assigning Role then runs the first
        /// BuildPermissionCollection, because m_Role starts as null and any role differs from it.
        /// </summary>
        public PermissionCollectionModel(Role role)
            : base(new System.Collections.ObjectModel.ObservableCollection<PermissionModel>(), role.Context)
        {
            ModelUniqueTag = "PermissionCollectionModel";

            Role = role;

            // Only group, description, read and write get grid columns; the add and delete flags
            // have apply commands but no column here.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtGroup, "Definition.ParentDescription", true) { Width = 150, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.PermissionDefDesc, "Definition.Description", true) { Width = 250, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCBooleanColumnDefinition(BUIStrings.PermissionView, "ReadAllowed") { Width = 110, IsReadOnly = false, IsSortable = false });
            ColumnDefinitions.Add(new JCBooleanColumnDefinition(BUIStrings.PermissionAllowed, "WriteAllowed") { Width = 110, IsReadOnly = false, IsSortable = false });

            InitializeCustomFilters(typeof(PermissionModel));

           	// The filter value is Yes when any of the four flags is set, so a row with only
           	// AddAllowed still counts as allowed.
           	CustomFilters.Add(new JCDelegateFilter(BUIStrings.PermissionAllowed, x =>
            {
                var model=x.CastTo<PermissionModel>();
                if (model.WriteAllowed || model.ReadAllowed || model.AddAllowed || model.DeleteAllowed)
                    return CoreStrings.TxtYes;
                else
                    return CoreStrings.TxtNo;
            }));

            CustomFilters.Add(new JCDelegateFilter(BUIStrings.TxtGroup, x => (x as PermissionModel).Definition.ParentDescription));

            // The inherited right toolbar is replaced by a single save button bound to
            // SaveCommand.
            RightToolbarItems.Clear();
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["SaveButton"] as Style, SaveCommand, UIStrings.ToolTipSaveRecord));

            // Multiple selection is needed by the apply commands, which copy a flag across
            // SelectedItems.
            AllowSelectionMultiple = true;
            IsVirtualizing = false;
        }
        #endregion

        #region Collection operations

        /// <summary>
        /// Adds a two-level sort, group then description, after the base class has attached the
        /// view; the null check skips sorting when no CollectionView exists.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("Definition.ParentDescription", ListSortDirection.Ascending));
                CollectionView.SortDescriptions.Add(new SortDescription("Definition.Description", ListSortDirection.Ascending));
            }
        }
        #endregion

        #region Dialog Box

        /// <summary>
        /// Opens the grid modally, with the permission window format string filled with the role
        /// name as the title and this model as the window's model.
        /// </summary>
        public void ShowDialog()
        {
            var window = new JCEmptyWindow { JCIconPath = JCCoreResource.Instance.Dictionary["EmployeeProfileIcon"] as Style };
            ContainerManager.ShowModal(window, string.Format(BUIStrings.PermissionWinTitle, Role.Name), ControlView, this);
        }
        #endregion

        #region Rights

        /// <summary>
        /// True when the licensing check for the given code succeeds in the current context.
        /// </summary>
        public bool IsInternally
        {
           get
            {
                return LicensingRights.IsAllowed("DEVMAT", false, Context).Successful;
            }
        }

        /// <summary>
        /// Computed on first read and then cached for the life of the model, so later changes are
        /// not picked up. The grid is read-only when the role has a nonzero SystemId or the current
        /// user lacks the checked access right; a role with SystemId 0, viewed by a user who has
        /// that right, is editable.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    // 20060510 La modification du super-administrateur est interdite
                    m_IsModeConsultationOnly = Role.SystemId != 0 || !PermissionManager.Instance.HasAccess(-205, 2, Context);
                }
                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }
        #endregion

        #region Role

        /// <summary>
        /// Only the constructor assigns it, through the private setter, and any change rebuilds the
        /// rows.
        /// </summary>
        public Role Role
        {
            get { return m_Role; }
            private set
            {
                if (m_Role != value)
                {
                    m_Role = value;
                    NotifyPropertyChanged("Role");

                    BuildPermissionCollection();
                }
            }
        }
        #endregion

        #region BuidlCollection

        /// <summary>
        /// Rebuilds all rows from storage and drops unsaved edits by replacing Collection. A
        /// definition is skipped when AvailableFlags is 0. It is kept when it has no license, when
        /// the context holds no LicencingValidator, or when its license is registered. For the
        /// system administrator role, kept rows start with all four flags true and no stored
        /// records. Other roles are refreshed first, and each row gets that feature's stored
        /// permissions.
        /// </summary>
        protected void BuildPermissionCollection()
        {
            if (Role != null)
            {
                var licencingValidator = Context["LicencingValidator"] as ILicencingValidator;

                var collection = new System.Collections.ObjectModel.ObservableCollection<PermissionModel>();
                if (Role.SystemId == RoleSystemId.SystemAdmin)
                {
                    // 20060510 Le super-administrateur détient toutes les permissions
                    foreach (var definition in PermissionManager.Instance.GetAllFeatureDefintions(Context))
                    {
                        if (definition.AvailableFlags != 0)
                        {
                            if (string.IsNullOrEmpty(definition.License) || licencingValidator == null || licencingValidator.IsRegistered(definition.License))
                            {
                                var model = new PermissionModel(definition, new List<FeaturePermission>());
                                model.WriteAllowed = true;
                                model.AddAllowed = true;
                                model.DeleteAllowed = true;
                                model.ReadAllowed = true;

                                collection.Add(model);
                            }
                        }
                    }
                }
                else
                {
                    Role.Refresh();
                    // Groups the role's permissions by feature. Indexing a lookup with a missing
                    // key yields an empty sequence, so a feature without records gets a row with
                    // every flag false.
                    var lookup = Role.Permissions.ToLookup(x => x.FeatureId);
                    foreach (var definition in PermissionManager.Instance.GetAllFeatureDefintions(Context))
                    {
                        if (definition.AvailableFlags != 0)
                        {
                            if (string.IsNullOrEmpty(definition.License) || licencingValidator == null || licencingValidator.IsRegistered(definition.License))
                            {
                                collection.Add(new PermissionModel(definition, lookup[definition.FeatureId]));
                            }
                        }
                    }
                }

                Collection = collection;
            }
            else
                Collection.Clear();
        }

        protected override object GetId(object item)
        {
            return item.GetHashCode();
        }

        #endregion

        #region View & Model

        /// <summary>
        /// Applies the current filter before creating the control, which binds to this model as its
        /// DataContext.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            UpdateFilter();

            var control = new PermissionCollectionControl();
            control.DataContext = this;

            return control;
        }
        #endregion

        #region IsDirty

        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Created on first access and reused. The four apply commands follow the same pattern and
        /// share the AdminManageProfilFeature id.
        /// </summary>
        public ICommand ApplyReadAllowedCommand
        {
            get
            {
                if (m_ApplyReadAllowedCommand == null)
                    m_ApplyReadAllowedCommand = new NamedRelayCommand("", ExecuteApplyReadAllowedCommand, CanExecuteApplyReadAllowedCommand, FeatureIds.AdminManageProfilFeature);
                return m_ApplyReadAllowedCommand;
            }
        }

        /// <summary>
        /// The parameter is the row whose checkbox changed, and its ReadAllowed value is copied to
        /// every other selected row. For example, if rows A, B and C are selected and A is passed
        /// with ReadAllowed true, B and C become true. The selection is copied with ToList before
        /// the loop. IsDirty is set even when no other row is selected, and a parameter that is not
        /// a PermissionModel does nothing.
        /// </summary>
        private void ExecuteApplyReadAllowedCommand(object parameter)
        {
            var perm = parameter as PermissionModel;
            if (perm != null)
            {
                // Applique La même valeur a tous les éléments sélectionnés
                foreach (var item in SelectedItems.OfType<PermissionModel>().Where(x => x != perm).ToList())
                    item.ReadAllowed = perm.ReadAllowed;

                IsDirty = true;
            }
        }

        private bool CanExecuteApplyReadAllowedCommand(object parameter)
        {
            return !IsModeConsultationOnly;
        }

        public ICommand ApplyWriteAllowedCommand
        {
            get
            {
                if (m_ApplyWriteAllowedCommand == null)
                    m_ApplyWriteAllowedCommand = new NamedRelayCommand("", ExecuteApplyWriteAllowedCommand, CanExecuteApplyWriteAllowedCommand, FeatureIds.AdminManageProfilFeature);
                return m_ApplyWriteAllowedCommand;
            }
        }

        /// <summary>
        /// Same as the read variant, copying WriteAllowed instead.
        /// </summary>
        private void ExecuteApplyWriteAllowedCommand(object parameter)
        {
            var perm = parameter as PermissionModel;
            if (perm != null)
            {
                // Applique La même valeur a tous les éléments sélectionnés
                foreach (var item in SelectedItems.OfType<PermissionModel>().Where(x => x != perm).ToList())
                    item.WriteAllowed = perm.WriteAllowed;

                IsDirty = true;
            }
        }

        private bool CanExecuteApplyWriteAllowedCommand(object parameter)
        {
            return !IsModeConsultationOnly;
        }

        public ICommand ApplyAddAllowedCommand
        {
            get
            {
                if (m_ApplyAddAllowedCommand == null)
                    m_ApplyAddAllowedCommand = new NamedRelayCommand("", ExecuteApplyAddAllowedCommand, CanExecuteApplyAddAllowedCommand, FeatureIds.AdminManageProfilFeature);
                return m_ApplyAddAllowedCommand;
            }
        }

        /// <summary>
        /// Same as the read variant, copying AddAllowed instead.
        /// </summary>
        private void ExecuteApplyAddAllowedCommand(object parameter)
        {
            var perm = parameter as PermissionModel;
            if (perm != null)
            {
                // Applique La même valeur a tous les éléments sélectionnés
                foreach (var item in SelectedItems.OfType<PermissionModel>().Where(x => x != perm).ToList())
                    item.AddAllowed = perm.AddAllowed;

                IsDirty = true;
            }
        }

        private bool CanExecuteApplyAddAllowedCommand(object parameter)
        {
            return !IsModeConsultationOnly;
        }

        public ICommand ApplyDeleteAllowedCommand
        {
            get
            {
                if (m_ApplyDeleteAllowedCommand == null)
                    m_ApplyDeleteAllowedCommand = new NamedRelayCommand("", ExecuteApplyDeleteAllowedCommand, CanExecuteApplyDeleteAllowedCommand, FeatureIds.AdminManageProfilFeature);
                return m_ApplyDeleteAllowedCommand;
            }
        }

        /// <summary>
        /// Same as the read variant, copying DeleteAllowed instead.
        /// </summary>
        private void ExecuteApplyDeleteAllowedCommand(object parameter)
        {
            var perm = parameter as PermissionModel;
            if (perm != null)
            {
                // Applique La même valeur a tous les éléments sélectionnés
                foreach (var item in SelectedItems.OfType<PermissionModel>().Where(x => x != perm).ToList())
                    item.DeleteAllowed = perm.DeleteAllowed;

                IsDirty = true;
            }
        }

        private bool CanExecuteApplyDeleteAllowedCommand(object parameter)
        {
            return !IsModeConsultationOnly;
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                    m_SaveCommand = new NamedRelayCommand(UIStrings.ToolTipSaveRecord, ExecuteSaveCommand, CanExecuteSaveCommand, FeatureIds.AdminManageProfilFeature);
                return m_SaveCommand;
            }
        }

        /// <summary>
        /// CanCloseParentWindow defaults to false and is overridden only by a bool parameter. Rows
        /// are saved one by one inside a storage transaction. The first row whose ApplyAndSave
        /// fails returns Status.Error, which ends the loop, so later rows are not attempted.
        /// </summary>
        private void ExecuteSaveCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = false;

            if (parameter != null && parameter is bool)
            {
                ContainerManager.CanCloseParentWindow = (bool)parameter;
            }

            if (Context.Storage.Transaction(() =>
                {
                    foreach (var item in Collection.OfType<PermissionModel>())
                    {
                        if (!item.ApplyAndSave(Role.Id))
                            return Status.Error;
                    }

                    return Status.OK;
                }) == Status.OK)
            {
                // When the container may close, the role is refreshed and the window is closed
                // with a true result.
                if (ContainerManager.CanCloseContainer())
                {
                    Role.Refresh();
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    // Rebuilding is needed because ApplyAndSave clears each row's permission
                    // records, so the old rows cannot be saved again.
                    BuildPermissionCollection();
                    IsDirty = false;
                }
            }
            else
            {
                // Rows saved before the failure can no longer be saved, so the rows are rebuilt
                // from the stored state and the edited flags are carried over to them.
                var edits = Collection.OfType<PermissionModel>().ToList();
                BuildPermissionCollection();
                foreach (var item in Collection.OfType<PermissionModel>())
                {
                    // Rows are matched by feature id, and a rebuilt row with no matching edit
                    // keeps its stored values. IsDirty is left unchanged, so Save stays available
                    // for another attempt.
                    var edit = edits.FirstOrDefault(x => x.Definition.FeatureId == item.Definition.FeatureId);
                    if (edit != null)
                    {
                        item.ReadAllowed = edit.ReadAllowed;
                        item.WriteAllowed = edit.WriteAllowed;
                        item.AddAllowed = edit.AddAllowed;
                        item.DeleteAllowed = edit.DeleteAllowed;
                    }
                }
            }
        }

        /// <summary>
        /// Save and Cancel are enabled only after an apply command has marked the model dirty and
        /// the grid is editable.
        /// </summary>
        private bool CanExecuteSaveCommand(object parameter)
        {
            return IsDirty && !IsModeConsultationOnly;
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                    m_CancelCommand = new NamedRelayCommand("", ExecuteCancelCommand, CanExecuteCancelCommand, FeatureIds.AdminManageProfilFeature);
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Drops the edits by rebuilding the rows from storage.
        /// </summary>
        private void ExecuteCancelCommand(object parameter)
        {
            BuildPermissionCollection();
            IsDirty = false;
        }

        private bool CanExecuteCancelCommand(object parameter)
        {
            return IsDirty && !IsModeConsultationOnly;
        }

        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                    m_SendToReportCommand = new NamedRelayCommand("", ExecuteSendToReportCommand, CanExecuteSendToReportCommand, FeatureIds.AdminManageProfilFeature);
                return m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {

        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            return true;
        }
        #endregion
    }
}
