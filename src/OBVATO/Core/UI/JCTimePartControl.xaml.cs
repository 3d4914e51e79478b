/*
 * Drives a wheel-style picker for one part of a time of day. Setting TimeType or TimeInterval
 * rebuilds the numbers shown in m_NumberList and resets the selection to the first entry. The
 * mouse wheel then steps that selection forward or back, wrapping at either end.
 */
using OBVATO.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCTimePartControl.xaml
    /// </summary>
    public partial class JCTimePartControl : JCCoreControl
    {
        public JCTimePartControl() {
            InitializeComponent();
        }
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(JCTimePartControl), new UIPropertyMetadata(0));
        public int Value {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// TimeType and TimeInterval share one change callback, so changing either one rebuilds the
        /// list.
        /// </summary>
        public static readonly DependencyProperty TimeTypeProperty = DependencyProperty.Register("TimeType", typeof(JCTimePartType?), typeof(JCTimePartControl), new UIPropertyMetadata(null, OnTimeTypeChanged));
        public JCTimePartType? TimeType {
            get { return (JCTimePartType?)GetValue(TimeTypeProperty); }
            set { SetValue(TimeTypeProperty, value); }
        }
        public static readonly DependencyProperty TimeIntervalProperty = DependencyProperty.Register("TimeInterval", typeof(int), typeof(JCTimePartControl), new UIPropertyMetadata(0, OnTimeTypeChanged));
        public int TimeInterval {
            get { return (int)GetValue(TimeIntervalProperty); }
            set { SetValue(TimeIntervalProperty, value); }
        }
        /// <summary>
        /// Hours run 0 to 23, and minutes and seconds run 0 to 59. Only multiples of TimeInterval
        /// are kept when it is above 1, and an interval of 1 or less keeps every value. For
        /// example, Hours with interval 6 gives 0, 6, 12, 18.
        /// </summary>
        static void OnTimeTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            var jo = obj as JCTimePartControl;
            if (jo != null) {
                List<int> dataList = new List<int>();
                if (jo.TimeType == JCTimePartType.Hours) {
                    var interval = jo.TimeInterval;
                    for (int i = 0; i < 24; i++) {
                        if (interval > 1) {
                            if (i % interval == 0) {
                                dataList.Add(i);
                            }
                        } else {
                            dataList.Add(i);
                        }
                    }
                } else if (jo.TimeType == JCTimePartType.Minutes || jo.TimeType == JCTimePartType.Seconds) {
                    var interval = jo.TimeInterval;
                    for (int i = 0; i < 60; i++) {
                        if (interval > 1) {
                            if (i % interval == 0) {
                                dataList.Add(i);
                            }
                        } else {
                            dataList.Add(i);
                        }
                    }
                }
                // The list doubles with copies of itself until it has at least 24 entries, so 0,
                // 6, 12, 18 grows to 8, then 16, and stops at 32. An empty list, as when TimeType
                // is null, exits at once rather than looping forever.
                while (true) {
                    if (dataList.Count >= 24 || dataList.Count == 0) {
                        break;
                    } else {
                        dataList.AddRange(dataList);
                    }
                }
                // Each rebuild discards the earlier selection and selects index 0.
                jo.m_NumberList.ItemsSource = dataList;
                jo.m_NumberList.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// A positive Delta moves to the next entry and a negative one to the previous, wrapping
        /// between last and first.
        /// </summary>
        private void JCCoreControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            if (m_NumberList.HasItems) {
                if (e.Delta > 0) {
                    if (m_NumberList.SelectedIndex + 1 < m_NumberList.Items.Count) {
                        m_NumberList.SelectedIndex++;
                    } else {
                        m_NumberList.SelectedIndex = 0;
                    }
                } else {
                    if (m_NumberList.SelectedIndex - 1 > -1) {
                        m_NumberList.SelectedIndex--;
                    } else {
                        m_NumberList.SelectedIndex = m_NumberList.Items.Count - 1;
                    }
                }
                // Marking the preview event handled stops later wheel handlers from also acting on
                // this turn.
                e.Handled = true;
            }
        }
    }
}
