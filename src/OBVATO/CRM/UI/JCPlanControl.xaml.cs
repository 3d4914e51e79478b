using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.CRM.UI
{
	/// <summary>
	/// Interaction logic for JCPlanControl.xaml
	/// </summary>
	public partial class JCPlanControl : JCCoreControl
	{
		public JCPlanControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Handle beginning an edit on the cell
		/// </summary>
		/// <param name="sender">The row being edited</param>
		/// <param name="e">Event arguments</param>
		private void DataGrid_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
		{
			// Rows that are not PlanItems are never cancelled here.
			PlanItem ci = e.Row.Item as PlanItem;
			if (ci != null)
			{
				// Only allow quantity editing if specified
				if (e.Column.SortMemberPath == "Quantity" && (!ci.ProductItemRef.QuantityAllowed || !ci.IsActive))
					e.Cancel = true;
			}
		}

		/// <summary>
		/// Commit the edit when the cell is clicked
		/// </summary>
		/// <param name="sender"><see cref="DataGrid"/></param>
		/// <param name="e">Event arguments</param>
		private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
		{
			// Lookup for the source to be DataGridCell
			if (e.OriginalSource.GetType() == typeof(DataGridCell))
			{
				// Starts the Edit on the row;
				DataGrid grd = (DataGrid)sender;
				// Puts the focused cell straight into edit mode so that one click is enough to
				// start typing.
				grd.BeginEdit(e);
				// Moves focus to the editing control inside the cell so keystrokes reach it.
				Control c = (e.OriginalSource as DataGridCell).GetVisualChild<Control>();
				if (c != null)
				{
					c.Focus();
				}
			}
		}

		/// <summary>
		/// Test for Tab key
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Tab)
			{
			}
		}
		
	}
}
