/*
 * Draws a grey hint over the text box whenever it is empty, has no keyboard focus and has a
 * non-empty Watermark; any change to the text, focus or Watermark invalidates the visual, so
 * OnRender runs again and decides afresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A text box that shows a hint (the watermark) in grey while it is empty and not focused.
	/// </summary>
	public class JCWatermarkTextBox : TextBox
	{
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register("Watermark", typeof(string), typeof(JCWatermarkTextBox), new PropertyMetadata(null, OnWatermarkChanged));

		public string Watermark
		{
			get { return (string)GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}

		public JCWatermarkTextBox()
		{
			// OnRender only reruns after an invalidation, so without these handlers the hint would
			// stay after typing or focusing.
			TextChanged += (s, e) => InvalidateVisual();
			GotKeyboardFocus += (s, e) => InvalidateVisual();
			LostKeyboardFocus += (s, e) => InvalidateVisual();
		}

		private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((JCWatermarkTextBox)d).InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			if (string.IsNullOrEmpty(Text) && !IsKeyboardFocusWithin && !string.IsNullOrEmpty(Watermark))
			{
				var text = new FormattedText(Watermark, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection,
					new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Gray);
				// The hint starts inside the padding and border, e.g. Padding.Left 3 and
				// BorderThickness.Left 1 give x = 3 + 1 + 2 = 6.
				drawingContext.DrawText(text, new Point(Padding.Left + BorderThickness.Left + 2, Padding.Top + BorderThickness.Top));
			}
		}
	}
}
