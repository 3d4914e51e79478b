using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Shows the values of a collection one per line (a grid cell of several phones, emails...).
	/// </summary>
	public class JCArrayControl : ItemsControl
	{
		public static readonly DependencyProperty TextCollectionProperty =
			DependencyProperty.Register("TextCollection", typeof(IEnumerable), typeof(JCArrayControl), new PropertyMetadata(null, OnTextCollectionChanged));

		public JCArrayControl()
		{
			var text = new FrameworkElementFactory(typeof(TextBlock));
			text.SetBinding(TextBlock.TextProperty, new Binding("."));
			text.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
			ItemTemplate = new DataTemplate() { VisualTree = text };
			Focusable = false;
		}

		public IEnumerable TextCollection
		{
			get { return (IEnumerable)GetValue(TextCollectionProperty); }
			set { SetValue(TextCollectionProperty, value); }
		}

		private static void OnTextCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (JCArrayControl)d;
			// A single text is shown as one line, not letter by letter.
			control.ItemsSource = e.NewValue is string ? new[] { (string)e.NewValue } : (IEnumerable)e.NewValue;
		}
	}
}
