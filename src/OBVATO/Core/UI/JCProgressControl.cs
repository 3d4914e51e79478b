using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The progress of a task (JCProgressModel): its description, its bar, the estimated time left
	/// and the cancel button when the task can be cancelled.
	/// </summary>
	public class JCProgressControl : JCCoreControl
	{
		public JCProgressControl()
		{
			var description = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 5) };
			description.SetBinding(TextBlock.TextProperty, new Binding("Progress.Description"));

			var bar = new ProgressBar() { Height = 18 };
			bar.SetBinding(RangeBaseValue, new Binding("Progress.Value") { Mode = BindingMode.OneWay });
			bar.SetBinding(RangeBaseMaximum, new Binding("Progress.Maximum") { Mode = BindingMode.OneWay });

			var estimated = new TextBlock() { Margin = new Thickness(0, 5, 0, 0) };
			estimated.SetBinding(TextBlock.TextProperty, new Binding("EstimatedTime"));

			var cancel = new Button() { Content = UIStrings.BtnCancel, IsCancel = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0) };
			cancel.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
			cancel.SetBinding(VisibilityProperty, new Binding("CanCancel") { Converter = new JCBooleanToVisibilityConverter() });

			var panel = new StackPanel() { Margin = new Thickness(10) };
			panel.Children.Add(description);
			panel.Children.Add(bar);
			panel.Children.Add(estimated);
			panel.Children.Add(cancel);
			Content = panel;
		}

		private static readonly DependencyProperty RangeBaseValue = System.Windows.Controls.Primitives.RangeBase.ValueProperty;
		private static readonly DependencyProperty RangeBaseMaximum = System.Windows.Controls.Primitives.RangeBase.MaximumProperty;
	}
}
