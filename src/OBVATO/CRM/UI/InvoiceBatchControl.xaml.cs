using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.CRM.UI
{
	/// <summary>
	/// Interaction logic for InvoiceBatchControl.xaml
	/// </summary>
	public partial class InvoiceBatchControl : JCCoreControl
	{
		/// <summary>
		/// Initialize a new instance of <see cref="InvoiceBatchControl"/>
		/// </summary>
		public InvoiceBatchControl()
		{
			InitializeComponent();
		}

		private void ToolBar_Loaded(object sender, RoutedEventArgs e)
		{
			ToolBar toolBar = sender as ToolBar;

			//remove the arrow on the toolbar
			var overFlowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
			if (overFlowGrid != null)
			{
				overFlowGrid.Visibility = Visibility.Collapsed;
			}

			// remove panel border around toolbar
			var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
			if (mainPanelBorder != null)
			{
				mainPanelBorder.Margin = new Thickness(0);
			}
		}

		/// <summary>
		/// A double-click with nothing selected does nothing.
		/// </summary>
		private void datagrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Only fire if a row is selected
			if (datagrid1.SelectedItems.Count > 0) 
			{
				this.NotifyItemFound();
			}
		}

		/// <summary>
		/// Fires when the user selects an entity
		/// </summary>
        public event EventHandler ItemFound;

		/// <summary>
		/// Notify search page that the user wants to 'find' the current row
		/// </summary>
		private void NotifyItemFound()
		{
			if (this.ItemFound != null && datagrid1.SelectedItems.Count > 0)
			{
				// The first selected row is passed as the sender, with null event arguments.
				this.ItemFound(datagrid1.SelectedItems[0], null);
			}
		}
	}	
}
