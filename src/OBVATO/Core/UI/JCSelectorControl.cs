using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base of the controls that show a list to choose from: a double click or Enter on an item
	/// opens the selected item of the list's model (its OpenItemCommand, which also closes a
	/// dialog shown to choose).
	/// </summary>
	public class JCSelectorControl : JCCoreControl
	{
		public JCSelectorControl()
		{
			MouseDoubleClick += JCSelectorControl_MouseDoubleClick;
			PreviewKeyDown += JCSelectorControl_PreviewKeyDown;
		}

		private void JCSelectorControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Only a double click on a row opens it, not one on a header or a scroll bar.
			var element = e.OriginalSource as DependencyObject;
			if (element is UIElement && ((UIElement)element).GetVisualParent<DataGridRow>() != null)
			{
				e.Handled = OpenSelectedItem();
			}
		}

		private void JCSelectorControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && !(e.OriginalSource is TextBox))
			{
				e.Handled = OpenSelectedItem();
			}
		}

		/// <summary>
		/// Runs the open command of the list's model on its selected item; false when it cannot run.
		/// </summary>
		protected bool OpenSelectedItem()
		{
			var model = DataContext as JCCollectionView;
			if (model == null || model.SelectedItem == null)
				return false;
			var command = model.OpenItemCommand;
			if (command == null || !command.CanExecute(model.SelectedItem))
				return false;
			command.Execute(model.SelectedItem);
			return true;
		}
	}
}
