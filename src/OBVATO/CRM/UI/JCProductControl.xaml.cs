using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
	/// <summary>
    /// Interaction logic for JCProductControl.xaml
    /// </summary>
    public partial class JCProductControl : JCCoreControl
    {
		/// <summary>
		/// Create a new instance of <see cref="JCProductControl"/>
		/// </summary>
		public JCProductControl()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Convienence accessor to model
		/// </summary>
		private CRM.UI.JCProductModel TypedModel
		{
			// Null when the DataContext is not a JCProductModel; every handler checks this before
			// use.
			get { return this.DataContext as JCProductModel; }
		}

		/// <summary>
		/// Selects the list item whenever focus enters it, so tabbing into it changes the current
		/// product.
		/// </summary>
		protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
		{
			((ListBoxItem)sender).IsSelected = true;
		}

		/// <summary>
		/// Notify model that a new item was selected
		/// </summary>
		/// <param name="sender">Caller</param>
		/// <param name="e">Event arguments</param>
		private void lbItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.TypedModel != null)
			{
				// Set current product
				if (e.AddedItems.Count > 0)
					this.TypedModel.CurrentData = e.AddedItems[0] as Core.CRM.DataObjects.ProductItem;
				else
					this.TypedModel.CurrentData = null;
			}
		}

		/// <summary>
		/// Notify model that the list has gained focus
		/// </summary>
		/// <param name="sender">Caller</param>
		/// <param name="e">Event arguments</param>
		private void lbItems_GotFocus(object sender, RoutedEventArgs e)
		{
			// Ensure model is bound
			if (this.TypedModel != null)
			{
				// See if there is a top-level on which to move
				Core.CRM.DataObjects.ProductItem current = this.TypedModel.CurrentData as Core.CRM.DataObjects.ProductItem;
				// Only a sub-item (one with a parent) causes a move back to the top level.
				if (current != null && current.ParentRef != null)
				{
					// Set current item to null and reselect parent to make top-level current
					current.ParentRef.ProductItems.CurrentView.MoveCurrentTo(null);
					this.TypedModel.CurrentData = this.TypedModel.Data.ProductItems.CurrentItem;
				}
			}
		}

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
	}
}
