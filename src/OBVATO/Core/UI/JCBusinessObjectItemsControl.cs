using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Lists the items of a collection view (its Collection), each in a business object container;
	/// the list scrolls in the template part PART_Scrollviewer.
	/// </summary>
	public class JCBusinessObjectItemsControl : ItemsControl
	{
		public JCBusinessObjectItemsControl()
		{
			SetBinding(ItemsSourceProperty, new Binding("Collection"));

			var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer), "PART_Scrollviewer");
			scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
			Template = new ControlTemplate(typeof(JCBusinessObjectItemsControl)) { VisualTree = scrollViewer };
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new JCBusinessObjectContainerControl();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is JCBusinessObjectContainerControl;
		}
	}
}
