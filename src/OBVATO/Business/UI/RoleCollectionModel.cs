/*
 * Shows roles in a sortable grid and adds toolbar commands to add, clone, open, delete, export and
 * report on them. The constructor builds the column and toolbars, and each command's CanExecute
 * combines selection state with PermissionManager checks. Opening a role shows its
 * PermissionCollectionModel dialog, and the preview pane reuses one RoleModel for every role
 * previewed. Both reports cover the selected roles, or every role in the collection when nothing
 * is selected.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    internal class RoleCollectionModel : JCBusinessObjectCollectionView<Role>
	{
		/// <summary>
		/// Created the first time a Role is previewed and kept afterwards; later previews only
		/// replace its Data.
		/// </summary>
		RoleModel m_RolePreviewModel;
		ICommand m_CloneCommand;
		ICommand m_ReportToolbarCommand;
		/// <summary>
		/// Backing field for ReportCommand, holding the two report entries listed by the drop-down
		/// button.
		/// </summary>
		ObservableCollection<NamedRelayCommand> m_ReportCommand;

		public RoleCollectionModel(ObservableCollection<Role> collection, Context context, JCContainerManager containerManager = null)
			: base(collection, false, context, containerManager, false)
		{
			AllowSelectionMultiple = true;
			ModelUniqueTag = "RoleCollectionModel";
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Name", true) { Width = 200, IsReadOnly = true, IsSortable = true });
			// Each item is inserted at index 0, so the right toolbar ends up in the reverse order
			// of these calls: Add, Clone, Edit, then any items already there.
			RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
			RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CloneButton"] as Style, CloneCommand, UIStrings.ToolTipCopy));
			RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.ToolTipEdit));
			// The export button is added only if this permission check passes when the model is
			// built; it is not checked again later.
			if (Singleton<PermissionManager>.Instance.HasAccess(-104, 1, Context))
			{
				LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ExportToExcelButton"] as Style, ExportToExcelCommand, UIStrings.TxtExportToExcelCommand));
			}

			// Filled before the drop-down button is built, so the button's CommandList binding
			// finds both report entries.
			ReportCommand = new ObservableCollection<NamedRelayCommand>();
			ReportCommand.Add(new NamedRelayCommand(BUIStrings.RoleLinkSummaryListReportTitle, new Action<object>((x) => ExecuteReportToolbarCommand())));
			ReportCommand.Add(new NamedRelayCommand(BUIStrings.RoleLinkDetailedReportTitle, new Action<object>((x) => ExecuteDetailedReportToolbarCommand())));

			m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportToolbarButton(), null));

			PreviewModel.IsEditable = true;
		}

		protected override bool CanExecuteOpenItem(object paramter)
		{
			// A SelectedItem alone is not enough: with several rows selected, opening is disabled.
			return SelectedItem != null && SelectedItems.Count() == 1;
		}
		public override void AttachCollection()
		{
			base.AttachCollection();
			if (CollectionView != null)
			{
				// Runs after the base attach; if the base left CollectionView null, no sort is
				// applied.
				CollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			}
		}

		public override FrameworkElement SelectedItemPreviewControl
		{
			get
			{
				// The first Role preview creates the RoleModel and stores its ControlView in the
				// base field, so later previews return the same control with new data. When the
				// preview data is not a Role, the base control is returned as is.
				if (PreviewModel.PreviewData is Role)
				{
					if (m_RolePreviewModel == null)
					{
						m_RolePreviewModel = new RoleModel(PreviewModel.PreviewData as Role, null);
						m_SelectedItemPreviewControl = m_RolePreviewModel.ControlView;
					}
					else
					{
						m_RolePreviewModel.Data = PreviewModel.PreviewData as Role;
					}
				}
				return base.SelectedItemPreviewControl;
			}
		}

		protected override object CreateNewItem(object parameter)
		{
			return new Role(Context)
			{
				Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("role_name", "Nouveau")
			};
		}

		protected override void ExecuteDeleteItem(object parameter)
		{
			// Invoking the command without a parameter acts on the current selection.
			parameter = parameter ?? SelectedItem;

			Role role = parameter as Role;
			if (role != null)
			{
				// A role that was never saved is only removed from the list. A saved role that
				// still has members is refused with an error, and only a saved role without
				// members reaches the base delete.
				if (role.IsNew)
				{
					ExecuteRemoveItem(parameter);
					return;
				}

				if (role.Members.Any())
				{
					JCMsgBox.ShowError(BUIStrings.ErrRoleIsUsed);
					return;
				}

				base.ExecuteDeleteItem(parameter);
			}
		}

		protected override bool CanExecuteDeleteItem(object parameter)
		{
			// Without an explicit parameter, exactly one row must be selected.
			if (parameter == null && SelectedItems.Count() != 1)
				return false;

			parameter = parameter ?? SelectedItem;

			Role role = parameter as Role;
			// Any role with a nonzero SystemId can never be deleted, whatever the other checks
			// return.
			return base.CanExecuteDeleteItem(parameter)
				   && Singleton<PermissionManager>.Instance.HasAccess(-205, 4, Context)
				   && role != null
				   && role.SystemId == 0;
		}

		public void ShowDialog()
		{
			JCEmptyWindow jcWindow = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EmployeeProfileIcon"] as Style };

			// Shows this model's own ControlView in a non-modal window, so the call returns
			// without waiting for the window to close.
			ContainerManager.ShowNonModal(jcWindow, BUIStrings.ManageProfilTitle, ControlView, this);
		}

		protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			base.OnCollectionItemModified(sender, e);
			// A role whose IsDeleted becomes true is taken out of the list right away.
			if (e.PropertyName == "IsDeleted" && (e.ModifiedItem as BusinessObject).IsDeleted)
			{
				RemoveItem(e.ModifiedItem);
			}
		}

		#region Commands

		public ICommand CloneCommand
		{
			get
			{
				if (m_CloneCommand == null)
				{
					// Built once and then cached, so every caller gets the same command instance.
					m_CloneCommand = new NamedRelayCommand(UIStrings.ToolTipCopy, new Action<object>(ExecuteCloneCommand), new Predicate<object>(CanExecuteCloneCommand), 0, 1);
				}

				return m_CloneCommand;
			}
		}

		void ExecuteCloneCommand(object parameter)
		{
			parameter = parameter ?? SelectedItem;

			Role role = parameter as Role;

			if (role != null)
			{
				Role cloneRole = new Role(Context);

				// The copy is named "Copie de " followed by the source name. A null name gives
				// just "Copie de ".
				cloneRole.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("role_name", "Copie de " + role.Name?.ToString());

				// A SystemAdmin source is not copied. Instead the clone gets Allow on actions 1,
				// 2, 4 and 3 for every loaded feature definition, so 5 definitions give 20
				// permissions. If loading fails, nothing is added.
				if (role.SystemId == RoleSystemId.SystemAdmin)
				{
					FeaturePermissionDefinitionCollection definitions = new FeaturePermissionDefinitionCollection(Context);
					if (definitions.Load() != Status.NoError)
						return;

					foreach (var definition in definitions)
					{
						cloneRole.Permissions.Add(new FeaturePermission(Context) { Access = FeaturePermissionAccess.Allow, ActionId = 1, FeatureId = definition.FeatureId });
						cloneRole.Permissions.Add(new FeaturePermission(Context) { Access = FeaturePermissionAccess.Allow, ActionId = 2, FeatureId = definition.FeatureId });
						cloneRole.Permissions.Add(new FeaturePermission(Context) { Access = FeaturePermissionAccess.Allow, ActionId = 4, FeatureId = definition.FeatureId });
						cloneRole.Permissions.Add(new FeaturePermission(Context) { Access = FeaturePermissionAccess.Allow, ActionId = 3, FeatureId = definition.FeatureId });
					}
				}
				else
				{
					foreach (var permission in role.Permissions)
					{
						// Each permission is copied into a new FeaturePermission, so the clone
						// shares no permission objects with the source.
						cloneRole.Permissions.Add(new FeaturePermission(Context) { Access = permission.Access, ActionId = permission.ActionId, FeatureId = permission.FeatureId });
					}
				}
				AddItem(cloneRole);
			}
		}

		bool CanExecuteCloneCommand(object parameter)
		{
			// Unsaved edits on the selected role disable cloning, as does selecting more than one
			// role.
			return SelectedItem != null
				   && Singleton<PermissionManager>.Instance.HasAccess(-205, 3, Context)
				   && SelectedItems.Count() == 1
				   && !(SelectedItem as BusinessObject).IsDirty;
		}

		protected override bool CanExecuteAddItem(object parameter)
		{
			return base.CanExecuteAddItem(parameter)
				   && Singleton<PermissionManager>.Instance.HasAccess(-205, 3, Context)
				   && (SelectedItem == null || !(SelectedItem as BusinessObject).IsDirty);
		}
		protected override void ExecuteOpenItem(object parameter)
		{
			parameter = parameter ?? SelectedItem;
			Role role = parameter as Role;
			if (role != null)
			{
				// The permission editor works on the role instance itself, not on a copy.
				PermissionCollectionModel PermissionCollectionModel = new PermissionCollectionModel(role);
				PermissionCollectionModel.ShowDialog();
			}
		}

		#endregion

		#region Report

		void ExecuteReportToolbarCommand()
		{
			ProfilListSummaryReport report = new ProfilListSummaryReport(Context);

			// With no selection, the report covers every role. With 3 of 10 rows selected, RoleIds
			// holds those 3 ids.
			if (SelectedItems.Count() == 0)
			{
				report.RoleIds = (Collection as ObservableCollection<Role>).Select(x => x.Id).ToArray();
			}
			else
			{
				report.RoleIds = SelectedItems.Cast<Role>().Select(x => x.Id).ToArray();
			}

			JCBusinessReportingHelper.ShowReport(report);
		}

		void ExecuteDetailedReportToolbarCommand()
		{
			ProfilListDetailedReport report = new ProfilListDetailedReport(Context);

			// Same rule as the summary report: all roles when nothing is selected, otherwise only
			// the selected ones.
			if (SelectedItems.Count() == 0)
			{
				report.RoleIds = (Collection as ObservableCollection<Role>).Select(x => x.Id).ToArray();
			}
			else
			{
				report.RoleIds = SelectedItems.Cast<Role>().Select(x => x.Id).ToArray();
			}

			JCBusinessReportingHelper.ShowReport(report);
		}

		public ICommand ReportToolbarCommand
		{
			get
			{
				if (m_ReportToolbarCommand == null)
				{
					// Created once, and it can always execute. A click on the main part of the
					// button goes to the overload that takes a parameter.
					m_ReportToolbarCommand = new RelayCommand(new Action<object>((x) => ExecuteReportToolbarCommand(x)), new Predicate<object>((x) => true));
				}
				return m_ReportToolbarCommand;
			}
		}

		void ExecuteReportToolbarCommand(object parameter)
		{

		}

		FrameworkElement GetReportToolbarButton()
		{
			JCDropDownButton dropDownButton = new JCDropDownButton();

			// Both bindings are resolved by property name against the DataContext, which is set to
			// this model below.
			Binding command = new Binding("ReportToolbarCommand");
			dropDownButton.SetBinding(JCDropDownButton.CommandProperty, command);

			Binding commandCollection = new Binding("ReportCommand");
			dropDownButton.SetBinding(JCDropDownButton.CommandListProperty, commandCollection);

			dropDownButton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.AddItemCommand);
			dropDownButton.SetValue(JCDropDownButton.ButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["PrintPreviewButton"] as Style);
			dropDownButton.SetValue(JCDropDownButton.DropButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as Style);
			dropDownButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
			dropDownButton.DataContext = this;

			return dropDownButton;
		}

		public ObservableCollection<NamedRelayCommand> ReportCommand
		{
			get { return m_ReportCommand; }
			set
			{
				// Change notification fires only when a different collection is assigned, which
				// makes the drop-down rebind its list.
				if (m_ReportCommand != value)
				{
					m_ReportCommand = value;
					NotifyPropertyChanged("ReportCommand");
				}
			}
		}

		#endregion
	}
}
