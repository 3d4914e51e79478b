using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A list to choose an item from: the items of its DataContext (a JCCollectionView), the one
	/// chosen being the view's SelectedItem; a double click or Enter opens it (JCSelectorControl).
	/// </summary>
	public class JCItemSelectorControl : JCSelectorControl
	{
		public JCItemSelectorControl()
		{
			var grid = new DataGrid
			{
				IsReadOnly = true,
				AutoGenerateColumns = true,
				SelectionMode = DataGridSelectionMode.Single,
				CanUserAddRows = false,
				CanUserDeleteRows = false
			};
			grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CollectionView"));
			grid.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
			Content = grid;
		}
	}
}
