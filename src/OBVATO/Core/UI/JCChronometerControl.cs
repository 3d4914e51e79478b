/*
 * Shows a chronometer whose state lives outside the control: the owner sets Time and Active and
 * supplies the three commands, and the control only displays them and forwards button clicks.
 * Every inner binding uses the control itself as its source, so the buttons and the text follow
 * these properties whatever DataContext the control gets. Active picks which of start and stop is
 * visible; reset stays visible in both states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The elapsed time of a chronometer, with its start, stop and reset buttons; start is shown
	/// while it is stopped and stop while it runs.
	/// </summary>
	public class JCChronometerControl : JCCoreControl
	{
		public static readonly DependencyProperty StartCommandProperty =
			DependencyProperty.Register("StartCommand", typeof(ICommand), typeof(JCChronometerControl), new PropertyMetadata(null));

		public static readonly DependencyProperty StopCommandProperty =
			DependencyProperty.Register("StopCommand", typeof(ICommand), typeof(JCChronometerControl), new PropertyMetadata(null));

		public static readonly DependencyProperty ResetCommandProperty =
			DependencyProperty.Register("ResetCommand", typeof(ICommand), typeof(JCChronometerControl), new PropertyMetadata(null));

		/// <summary>
		/// Nothing in the control sets Active or Time; the owner must update them as the
		/// chronometer runs.
		/// </summary>
		public static readonly DependencyProperty ActiveProperty =
			DependencyProperty.Register("Active", typeof(bool), typeof(JCChronometerControl), new PropertyMetadata(false));

		public static readonly DependencyProperty TimeProperty =
			DependencyProperty.Register("Time", typeof(TimeSpan), typeof(JCChronometerControl), new PropertyMetadata(TimeSpan.Zero));

		public JCChronometerControl()
		{
			var time = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
			// The hh field of a TimeSpan is the hours within a day, so whole days are dropped: 1
			// day 2 h 5 min 9 s shows 02:05:09.
			time.SetBinding(TextBlock.TextProperty, new Binding("Time") { Source = this, StringFormat = @"{0:hh\:mm\:ss}" });

			// The as cast gives null when the key holds something other than a Style, leaving the
			// button with its default look.
			var start = new Button() { Style = ResourceDictionary["ChronoStartButton"] as Style };
			start.SetBinding(Button.CommandProperty, new Binding("StartCommand") { Source = this });
			start.SetBinding(VisibilityProperty, new Binding("Active") { Source = this, Converter = new JCInverseBooleanToVisibilityConverter() });

			var stop = new Button() { Style = ResourceDictionary["ChronoStopButton"] as Style };
			stop.SetBinding(Button.CommandProperty, new Binding("StopCommand") { Source = this });
			// JCBooleanToVisibilityConverter collapses stop for false, so stop appears only while
			// Active is true.
			stop.SetBinding(VisibilityProperty, new Binding("Active") { Source = this, Converter = new JCBooleanToVisibilityConverter() });

			var reset = new Button() { Style = ResourceDictionary["ChronoResetButton"] as Style };
			reset.SetBinding(Button.CommandProperty, new Binding("ResetCommand") { Source = this });

			// The order of the children sets the order from left to right: the time, then start or
			// stop, then reset.
			var panel = new StackPanel() { Orientation = Orientation.Horizontal };
			panel.Children.Add(time);
			panel.Children.Add(start);
			panel.Children.Add(stop);
			panel.Children.Add(reset);
			Content = panel;
		}

		public ICommand StartCommand
		{
			get { return (ICommand)GetValue(StartCommandProperty); }
			set { SetValue(StartCommandProperty, value); }
		}

		public ICommand StopCommand
		{
			get { return (ICommand)GetValue(StopCommandProperty); }
			set { SetValue(StopCommandProperty, value); }
		}

		public ICommand ResetCommand
		{
			get { return (ICommand)GetValue(ResetCommandProperty); }
			set { SetValue(ResetCommandProperty, value); }
		}

		public bool Active
		{
			get { return (bool)GetValue(ActiveProperty); }
			set { SetValue(ActiveProperty, value); }
		}

		public TimeSpan Time
		{
			get { return (TimeSpan)GetValue(TimeProperty); }
			set { SetValue(TimeProperty, value); }
		}
	}
}
