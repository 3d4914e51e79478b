/*
 * Provides an attached string property that turns on tooltips for a single-line TextBlock only
 * while its text is cut off. Setting a non-empty value measures the block at once and then again
 * on each SizeChanged; an empty value detaches that handler. The tooltip shown is the property's
 * own value, not the block's text.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Utilities.Extensions
{
	public class TextBlockExtension
    {
        /// <summary>
        /// Defaults to empty, so tooltips stay off until a value is set.
        /// </summary>
        public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached("AutoTooltip", typeof(string), typeof(TextBlockExtension), new PropertyMetadata(string.Empty, OnAutoTooltipPropertyChanged));
        public static string GetAutoTooltip(DependencyObject obj)
        {
            return (string)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, string value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlock textBlock = d as TextBlock;
            // Only non-wrapping blocks can overflow sideways; the wrapping mode is checked only
            // when the property changes.
            if (textBlock == null || textBlock.TextWrapping != TextWrapping.NoWrap)
            {
                return;
            }

            if (!string.IsNullOrEmpty(e.NewValue as string))
            {
                ComputeAutoTooltip(textBlock);
                textBlock.SizeChanged += new SizeChangedEventHandler(TextBlock_SizeChanged);
            }
            else
            {
                textBlock.SizeChanged -= new SizeChangedEventHandler(TextBlock_SizeChanged);
            }
        }

        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ComputeAutoTooltip(sender as TextBlock);
        }

        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            // Measuring with unlimited space gives the width the full text wants, including
            // margins.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var desiredWidth = textBlock.DesiredSize.Width;
            // DesiredSize includes the margins, so they are added to ActualWidth to compare like
            // with like.
            if (textBlock.ActualWidth + textBlock.Margin.Left + textBlock.Margin.Right < desiredWidth)
            {
                ToolTipService.SetToolTip(textBlock, GetAutoTooltip(textBlock));
            }
            else
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
        }
    }
}
