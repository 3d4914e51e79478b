using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The calendar of a date control, in its popup: a click on a day (with the hour and the
	/// minutes when the time is shown) gives the date to the date control and raises
	/// SelectedDateApplied.
	/// </summary>
	public class JCCalendarPopupControl : JCCoreControl
	{
		public static readonly DependencyProperty ShowTimeProperty =
			DependencyProperty.Register("ShowTime", typeof(bool), typeof(JCCalendarPopupControl), new PropertyMetadata(false, OnTimeChanged));

		public static readonly DependencyProperty MinutesIntervalProperty =
			DependencyProperty.Register("MinutesInterval", typeof(int), typeof(JCCalendarPopupControl), new PropertyMetadata(1, OnTimeChanged));

		public event EventHandler SelectedDateApplied;

		private readonly Calendar m_Calendar;
		private readonly JCTimePartControl m_Hours;
		private readonly JCTimePartControl m_Minutes;
		private readonly StackPanel m_TimePanel;

		public JCCalendarPopupControl()
		{
			m_Calendar = new Calendar();
			m_Calendar.PreviewMouseUp += Calendar_PreviewMouseUp;

			m_Hours = new JCTimePartControl() { TimeType = JCTimePartType.Hours, Height = 60, Width = 40 };
			m_Minutes = new JCTimePartControl() { TimeType = JCTimePartType.Minutes, Height = 60, Width = 40 };
			m_TimePanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };
			m_TimePanel.Children.Add(m_Hours);
			m_TimePanel.Children.Add(m_Minutes);

			var panel = new StackPanel();
			panel.Children.Add(m_Calendar);
			panel.Children.Add(m_TimePanel);
			Content = new Border() { Child = panel, Background = System.Windows.SystemColors.WindowBrush };
			IsVisibleChanged += JCCalendarPopupControl_IsVisibleChanged;
		}

		public bool ShowTime
		{
			get { return (bool)GetValue(ShowTimeProperty); }
			set { SetValue(ShowTimeProperty, value); }
		}

		public int MinutesInterval
		{
			get { return (int)GetValue(MinutesIntervalProperty); }
			set { SetValue(MinutesIntervalProperty, value); }
		}

		private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (JCCalendarPopupControl)d;
			control.m_TimePanel.Visibility = control.ShowTime ? Visibility.Visible : Visibility.Collapsed;
			control.m_Minutes.TimeInterval = control.MinutesInterval;
		}

		/// <summary>
		/// The date control this calendar belongs to: the one its popup is placed on.
		/// </summary>
		private JCDateControl DateControl
		{
			get
			{
				var popup = Parent as Popup;
				return popup != null && popup.PlacementTarget != null ? popup.PlacementTarget.GetVisualParent<JCDateControl>() : null;
			}
		}

		private void JCCalendarPopupControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The calendar opens on the date of its control, or today.
			var dateControl = DateControl;
			if (IsVisible && dateControl != null)
			{
				DateTime date = dateControl.SelectedDate ?? DateTime.Today;
				m_Calendar.SelectedDate = date.Date;
				m_Calendar.DisplayDate = date.Date;
				m_Hours.Value = date.Hour;
				m_Minutes.Value = date.Minute;
			}
		}

		private void Calendar_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Only a click on a day applies the date, not one on the month or the arrows.
			var element = e.OriginalSource as DependencyObject;
			if (element == null || element.GetVisualParent<CalendarDayButton>() == null && !(element is CalendarDayButton))
				return;
			// The calendar keeps the mouse captured after a click; it is released so the next
			// click reaches the window.
			if (System.Windows.Input.Mouse.Captured is CalendarItem)
				System.Windows.Input.Mouse.Capture(null);

			Dispatcher.BeginInvoke(new Action(ApplyDate));
		}

		private void ApplyDate()
		{
			if (!m_Calendar.SelectedDate.HasValue)
				return;
			DateTime date = m_Calendar.SelectedDate.Value.Date;
			if (ShowTime)
				date = date.AddHours(m_Hours.Value).AddMinutes(m_Minutes.Value);
			var dateControl = DateControl;
			if (dateControl != null)
				dateControl.SelectedDate = date;
			EventHandler handler = SelectedDateApplied;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
