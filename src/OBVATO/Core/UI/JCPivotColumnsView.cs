/*
 * Lets the user pick which columns of a pivot grid stay visible, through a modal dialog, and then
 * applies the choices back to the grid columns and their footers. ShowDialog gathers the grid's
 * template columns and builds this view model, which holds one item per column (only enabled ones
 * for configurable columns), each recording the column's current visibility. It then opens the
 * dialog through the container manager. Save and Cancel close the container with true or false.
 * Only when ShowModal returns true are the items' visibilities copied back onto the matching
 * columns.
 */
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	public class JCPivotColumnsView : JCCoreView
	{
		#region Constructors
		public JCPivotColumnsView(string name, List<JCDataGridTemplateColumn> columns)
			: base(null, null)
		{
			PivotName = name;
			// Each item records the column's visibility at this moment, so the user edits a copy
			// and the grid is unchanged until the dialog is confirmed.
			this.Columns = new ObservableItemCollection<JCPivotColumnItemView>(columns.Select(x => new JCPivotColumnItemView(x)));
		}

		public JCPivotColumnsView(string name, List<JCConfigurableDataGridTemplateColumn> columns)
			: base(null, null)
		{
			PivotName = name;
			// Disabled configurable columns get no item, so they never appear in the dialog and
			// the save loop never touches them.
			this.Columns = new ObservableItemCollection<JCPivotColumnItemView>(columns.Where(x=>x.IsEnabled).Select(x => new JCPivotColumnItemView(x)));
		}
		#endregion

		public static void ShowDialog(string name, JCPivotDataGrid pivot)
		{
			// With no grid there is nothing to configure, so no window is shown.
			if (pivot == null)
			{
				return;
			}

			var configurableColumns = pivot.Columns.OfType<JCConfigurableDataGridTemplateColumn>().ToList();
			var columns = pivot.Columns.OfType<JCDataGridTemplateColumn>().ToList();
			if (columns.Any() || configurableColumns.Any())
			{
				JCPivotColumnsView viewModel = null;
				// If the grid holds both kinds of column, only the plain template columns are
				// shown and applied, and the configurable list is ignored.
				if(columns.Any())
					viewModel = new JCPivotColumnsView(name, columns);
				else
					viewModel = new JCPivotColumnsView(name, configurableColumns);

				var JCWindow = new JCEmptyWindow
				{
					JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["SettingsIcon"] as Style,
					SizeToContent = SizeToContent.Height,
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					MinHeight = 500,
					Width = 500
				};
				if (viewModel.ContainerManager.ShowModal(JCWindow, "Configuration des colonnes", viewModel.ControlView, viewModel))
				{
					if (columns.Any())
					{
						foreach (var item in viewModel.Columns)
						{
							// Items are matched back by unique tag; an item whose tag matches no
							// column is skipped.
							var column = columns.FirstOrDefault(x => x.ColumnDefinition.UniqueTag == item.UniqueId);
							if (column != null)
							{
								column.Visibility = item.IsVisible ? Visibility.Visible : Visibility.Collapsed;
								// The footer tied to the column, if any, takes the same
								// visibility, so a collapsed column leaves no footer cell behind.
								var footer = pivot.Footers.OfType<JCDataGridColumnFooter>().FirstOrDefault(x => x.Column == column);
								if (footer != null)
								{
									footer.Visibility = column.Visibility;
								}
							}
						}
					}
					else if (configurableColumns.Any())
					{
						foreach (var item in viewModel.Columns)
						{
							// Configurable columns are matched on Name, which the item constructor
							// filled from GetIdentifier; UniqueId is not used because it can be
							// null.
							var column = configurableColumns.FirstOrDefault(x => x.GetIdentifier() == item.Name);
							if (column != null)
							{
								column.Visibility = item.IsVisible ? Visibility.Visible : Visibility.Collapsed;
								var footer = pivot.Footers.OfType<JCDataGridColumnFooter>().FirstOrDefault(x => x.Column == column);
								if (footer != null)
								{
									footer.Visibility = column.Visibility;
								}
							}
						}
					}
				}
			}
		}

		#region Models
		/// <summary>
		/// gets or sets the name of the pivot
		/// </summary>
		public string PivotName
		{
			get { return m_PivotName; }
			set
			{
				// The setter raises a change notification only when the value really changes;
				// reassigning the same name stays silent.
				if (m_PivotName != value)
				{
					m_PivotName = value;
					NotifyPropertyChanged("PivotName");
				}
			}
		}
		private string m_PivotName;

		/// <summary>
		/// gets or sets the columns
		/// </summary>
		public ObservableItemCollection<JCPivotColumnItemView> Columns
		{
			get { return m_Columns; }
			set
			{
				if (m_Columns != value)
				{
					m_Columns = value;
					NotifyPropertyChanged("Columns");
				}
			}
		}
		private ObservableItemCollection<JCPivotColumnItemView> m_Columns;
		
		#endregion
		#region Default View
		/// <summary>
		/// OVERRIDE: Returns the JCDialog's default view
		/// </summary>
		protected override FrameworkElement GetDefaultControl()
		{
			// The control gets this view model as its DataContext, so its bindings reach Columns
			// and both commands.
			return new Controls.JCPivotColumnsControl() { DataContext = this };
		}
		#endregion

		#region Commands
		#region SaveCommand
		/// <summary>
		/// gets or sets the 'SaveCommand' command
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
					m_SaveCommand = new NamedRelayCommand("", ExecuteSaveCommand, CanExecuteSaveCommand);
				return m_SaveCommand;
			}
		}

		private void ExecuteSaveCommand(object parameter)
		{
			// The dialog refuses to save a layout with no visible column; for example, with every
			// item unchecked the error is shown and the window stays open.
			if (Columns.Where(x => x.IsVisible).Count() == 0)
			{
				JCMsgBox.ShowError(UIStrings.ColumnConfigurationAtLeastOneVisible);
			}
			else
			{
				// CanCloseParentWindow is set before CloseContainer. The true passed here is the
				// outcome that ShowDialog tests before it applies the visibilities.
				ContainerManager.CanCloseParentWindow = true;
				ContainerManager.CloseContainer(true);
			}
		}

		private bool CanExecuteSaveCommand(object parameter)
		{
			return true;
		}

		private ICommand m_SaveCommand;
		#endregion
		#region CancelCommand
		/// <summary>
		/// gets or sets the 'CancelCommand' command
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
					m_CancelCommand = new NamedRelayCommand("", ExecuteCancelCommand, CanExecuteCancelCommand);
				return m_CancelCommand;
			}
		}

		private void ExecuteCancelCommand(object parameter)
		{
			// Cancel closes with false, so ShowDialog leaves every grid column as it was.
			ContainerManager.CanCloseParentWindow = true;
			ContainerManager.CloseContainer(false);
		}

		private bool CanExecuteCancelCommand(object parameter)
		{
			return true;
		}

		private ICommand m_CancelCommand;
		#endregion
		#endregion
	}

	/// <summary>
	/// Item of a column
	/// </summary>
	public class JCPivotColumnItemView : JCBaseModel
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		public JCPivotColumnItemView(JCDataGridTemplateColumn column)
		{
			this.UniqueId = column.ColumnDefinition.UniqueTag;
			this.IsVisible = column.Visibility == Visibility.Visible;
			// Columns whose definition is always visible are locked: CanChangeVisible is the
			// inverse of AlwaysVisible.
			this.CanChangeVisible = !column.ColumnDefinition.AlwaysVisible;
			// The configuration title is preferred as the label, and the definition's Name is used
			// when the title is null or empty.
			this.Name = string.IsNullOrEmpty(column.ColumnDefinition.ColumnConfigurationTitle) ? column.ColumnDefinition.Name : column.ColumnDefinition.ColumnConfigurationTitle;
		}

		public JCPivotColumnItemView(JCConfigurableDataGridTemplateColumn column)
		{
			this.IsVisible = column.Visibility == Visibility.Visible;
			this.CanChangeVisible = !column.AlwaysVisible;
			this.Name = column.GetIdentifier();
			// UniqueId stays null without a model tag; with tag "Orders" and identifier "Amount"
			// it becomes "Orders.Amount".
			if (column.ModelUniqueTag != null)
			{
				UniqueId = column.ModelUniqueTag + "." + this.Name;
			}
		}

		#region Models
		/// <summary>
		/// gets or sets the unique tag of the column
		/// </summary>
		public string UniqueId
		{
			get { return m_UniqueId; }
			set
			{
				if (m_UniqueId != value)
				{
					m_UniqueId = value;
					NotifyPropertyChanged("UniqueId");
				}
			}
		}
		private string m_UniqueId;
		/// <summary>
		/// gets or sets the visibility of the column
		/// </summary>
		public bool IsVisible
		{
			get { return m_IsVisible; }
			set
			{
				if (m_IsVisible != value)
				{
					m_IsVisible = value;
					NotifyPropertyChanged("IsVisible");
				}
			}
		}
		private bool m_IsVisible;

		/// <summary>
		/// gets or sets if the row can change visibility
		/// </summary>
		public bool CanChangeVisible
		{
			get { return m_CanChangeVisible; }
			set
			{
				if (m_CanChangeVisible != value)
				{
					m_CanChangeVisible = value;
					NotifyPropertyChanged("CanChangeVisible");
				}
			}
		}
		private bool m_CanChangeVisible;
		/// <summary>
		/// gets or sets the name of the column
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
				if (m_Name != value)
				{
					m_Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}
		private string m_Name;
		#endregion
	}
}
