/*
 * Lets the user show or hide the columns of a pivot grid in a modal dialog, then applies those
 * choices back to the grid. ShowDialog gathers the grid's JCDataGridTemplateColumn and
 * JCConfigurableDataGridTemplateColumn columns and wraps each one in a JCPivotColumnItemView.
 * Template columns win whenever any exist. While the dialog is open, only the items' IsVisible
 * flags change, and the Save command closes the dialog with true only when at least one item is
 * checked. After acceptance, each item is matched back to its column, either by UniqueTag or by
 * GetIdentifier. The column's Visibility, and that of the footer bound to it, is then set from the
 * item.
 */
using OBVATO.Core.UI;
using OBVATO.Core.UI.Controls;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Holds the pivot name and one item per listed column; ShowDialog builds it, hands it to the
    /// modal container and reads its Columns back once the container closes.
    /// </summary>
    public class WebPivotColumnsView : WebCoreView
    {
        private string m_PivotName;
        private ObservableItemCollection<JCPivotColumnItemView> m_Columns;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;

        public WebPivotColumnsView(WebAPIClient api, string name, List<JCDataGridTemplateColumn> columns)
            : base(api)
        {
            PivotName = name;
            Columns = new ObservableItemCollection<JCPivotColumnItemView>(columns.Select(x => new JCPivotColumnItemView(x)));
        }

        public WebPivotColumnsView(WebAPIClient api, string name, List<JCConfigurableDataGridTemplateColumn> columns)
            : base(api)
        {
            PivotName = name;
            // Only enabled configurable columns become items, so disabled ones are neither shown
            // in the dialog nor touched when the result is applied.
            Columns = new ObservableItemCollection<JCPivotColumnItemView>(columns.Where(x => x.IsEnabled).Select(x => new JCPivotColumnItemView(x)));
        }

        /// <summary>
        /// Does nothing when pivot is null or has no column of either kind; the grid is changed
        /// only after the dialog returns true.
        /// </summary>
        public static void ShowDialog(WebAPIClient api, string name, JCPivotDataGrid pivot)
        {
            if (pivot == null)
            {
                return;
            }

            List<JCConfigurableDataGridTemplateColumn> columns = pivot.Columns.OfType<JCConfigurableDataGridTemplateColumn>().ToList();
            List<JCDataGridTemplateColumn> oldColumns = pivot.Columns.OfType<JCDataGridTemplateColumn>().ToList();

            if (oldColumns.Any() || columns.Any())
            {
                WebPivotColumnsView view = null;
                // Template columns take precedence: if any exist, the configurable columns are
                // ignored both for the list and for the write-back below.
                if (oldColumns.Any())
                {
                    view = new WebPivotColumnsView(api, name, oldColumns);
                }
                else
                {
                    view = new WebPivotColumnsView(api, name, columns);
                }

                JCEmptyWindow window = new JCEmptyWindow();
                window.JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["SettingsIcon"] as Style);
                // With SizeToContent set to Height and MinHeight 500, the window grows with the
                // column list but is never shorter than 500.
                window.SizeToContent = SizeToContent.Height;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.MinHeight = 500;
                window.Width = 500;
                // Returns true when SaveCommand closed the container with true; Cancel closes with
                // false, which leaves the grid untouched.
                bool accepted = view.ContainerManager.ShowModal(window, "Configuration des colonnes", view.ControlView, view);
                if (accepted && oldColumns.Any())
                {
                    foreach (JCPivotColumnItemView item in view.Columns)
                    {
                        // The item's UniqueId was copied from this same UniqueTag in its
                        // constructor, so the match pairs each item with its source column; items
                        // with no match are skipped.
                        JCDataGridTemplateColumn modified = oldColumns.FirstOrDefault(x => x.ColumnDefinition.UniqueTag == item.UniqueId);
                        if (modified != null)
                        {
                            modified.Visibility = item.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                            // The footer is found by reference to the column and given the same
                            // visibility, so hiding a column also hides its footer cell.
                            JCDataGridColumnFooter footer = pivot.Footers.OfType<JCDataGridColumnFooter>().FirstOrDefault(x => x.Column == modified);
                            if (footer != null)
                            {
                                footer.Visibility = modified.Visibility;
                            }
                        }
                    }
                }
                else if (accepted && columns.Any()) 
                {
                    foreach (JCPivotColumnItemView item in view.Columns)
                    {
                        // Item Name was set from GetIdentifier() in the constructor, so this
                        // comparison pairs them; if two columns share an identifier,
                        // FirstOrDefault updates only the first.
                        JCConfigurableDataGridTemplateColumn modified = columns.FirstOrDefault(x =>  x.GetIdentifier() == item.Name);
                        if (modified != null)
                        {
                            modified.Visibility = item.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        JCDataGridColumnFooter footer = pivot.Footers.OfType<JCDataGridColumnFooter>().FirstOrDefault(x => x.Column == modified);
                        if (footer != null)
                        {
                            footer.Visibility = modified.Visibility;
                        }
                    }
                }
            }
        }

        public string PivotName
        {
            get { return m_PivotName; }
            set
            {
                if (m_PivotName != value)
                {
                    m_PivotName = value;
                    NotifyPropertyChanged("PivotName");
                }
            }
        }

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

        protected override FrameworkElement GetDefaultControl()
        {
            // The control is bound through DataContext, so its bindings reach Columns, SaveCommand
            // and CancelCommand on this view.
            return new JCPivotColumnsControl() { DataContext = this };
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // Created once and cached; the same command instance is returned on every
                    // later get.
                    m_SaveCommand = new NamedRelayCommand("", ExecuteSaveCommand, CanExecuteSaveCommand);
                }
                return m_SaveCommand;
            }
        }

        private void ExecuteSaveCommand(object parameter)
        {
            // Refuses to close when every item is unchecked: for example, three columns all
            // unticked give a count of 0, so an error is shown and the dialog stays open.
            if (Columns.Where(x => x.IsVisible).Count() == 0)
            {
                JCMsgBox.ShowError(UIStrings.ColumnConfigurationAtLeastOneVisible);
                return;
            }
            ContainerManager.CanCloseParentWindow = true;
            // Closing with true is what makes ShowDialog apply the visibility changes.
            ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteSaveCommand(object parameter)
        {
            return true;
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new NamedRelayCommand("", ExecuteCancelCommand, CanExecuteCancelCommand);
                }
                return m_CancelCommand;
            }
        }

        private void ExecuteCancelCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = true;
            // Closing with false makes ShowDialog skip all changes, so edits made in the dialog
            // are discarded.
            ContainerManager.CloseContainer(false);
        }

        private bool CanExecuteCancelCommand(object parameter)
        {
            return true;
        }
    }

    /// <summary>
    /// One row of the column dialog: its display name, its key for matching back to a column, its
    /// current visibility and whether that visibility may be changed.
    /// </summary>
    public class JCPivotColumnItemView : JCBaseModel
    {
        private string m_UniqueId;
        private bool m_IsVisible;
        private bool m_CanChangeVisible;
        private string m_Name;

        public JCPivotColumnItemView(JCDataGridTemplateColumn column)
        {
            UniqueId = column.ColumnDefinition.UniqueTag;
            IsVisible = column.Visibility == Visibility.Visible;
            // An always-visible column is reported as not changeable.
            CanChangeVisible = !column.ColumnDefinition.AlwaysVisible;
            // Uses ColumnConfigurationTitle when it is non-empty, otherwise the column's Name; for
            // example, a null title and a Name of "Total" give "Total".
            Name = String.IsNullOrEmpty(column.ColumnDefinition.ColumnConfigurationTitle) ? column.ColumnDefinition.Name : 
                column.ColumnDefinition.ColumnConfigurationTitle;
        }

        public JCPivotColumnItemView(JCConfigurableDataGridTemplateColumn column)
        {
            IsVisible = column.Visibility == Visibility.Visible;
            CanChangeVisible = !column.AlwaysVisible;
            // This identifier is both the displayed name and the key ShowDialog uses to find the
            // column again.
            Name = column.GetIdentifier();
            // UniqueId is set only when ModelUniqueTag is non-null, and stays null otherwise; for
            // example, tag "Order" and name "Amount" give "Order.Amount".
            if (column.ModelUniqueTag != null)
            {
                UniqueId = column.ModelUniqueTag +"." + Name;
            }
        }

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
    }
}
