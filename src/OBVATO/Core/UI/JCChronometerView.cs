/*
 * A toolbar stopwatch that counts elapsed time on from a settable starting offset. The constructor
 * creates a timer that fires once a second and a JCChronometerControl whose commands, Active, Time
 * and IsEnabled are bound back to this instance. Start anchors m_StartAt so that counting resumes
 * from the current Time, and each tick then recomputes Time as the time of day minus that anchor.
 * Stop freezes Time and halts the timer, and Reset jumps back to TimeOffset. Active simply
 * reflects the timer's Enabled flag, so Start and Stop raise its change notice themselves.
 */
using OBVATO.Core.DataObjects;
using System;
using OBVATO.Utilities;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Timers;

namespace OBVATO.Core.UI
{
    public class JCChronometerView : JCBaseModel, IJCToolbarItem, IJCExecutableItem
    {
        private bool m_IsEnabled = false;
        private Timer m_Timer;
        /// <summary>
        /// Shown elapsed value; it is refreshed by ticks only while the timer runs.
        /// </summary>
        private TimeSpan m_Time;
        /// <summary>
        /// Value that Reset returns to and that the TimeOffset setter counts from.
        /// </summary>
        private TimeSpan m_TimeOffset;
        /// <summary>
        /// Time of day at which a zero reading would have begun, so the elapsed time is now minus
        /// this value. Example: with Time at 00:05:00, Start at 10:00:00 sets it to 09:55:00, and a
        /// tick at 10:00:30 shows 00:05:30.
        /// </summary>
        private TimeSpan m_StartAt;
        private ICommand m_StartCommand;
        private ICommand m_StopCommand;
        private ICommand m_ResetCommand;

        public JCChronometerView()
        {
            m_StartAt = DateTime.Now.TimeOfDay;
            m_TimeOffset = TimeSpan.Zero;
            m_Timer = new Timer();
            // 1000 ms means Time is refreshed once a second, and AutoReset keeps the timer
            // repeating until Stop.
            m_Timer.Interval = 1000;
            m_Timer.AutoReset = true;
            m_Timer.Elapsed += new ElapsedEventHandler(m_Timer_Elapsed);

            JCChronometerControl control = new JCChronometerControl();
            // Setting the DataContext lets the bare property paths in the bindings below resolve
            // against this model.
            control.DataContext = this;
            control.SetBinding(JCChronometerControl.StartCommandProperty, new Binding("StartCommand"));
            control.SetBinding(JCChronometerControl.StopCommandProperty, new Binding("StopCommand"));
            control.SetBinding(JCChronometerControl.ResetCommandProperty, new Binding("ResetCommand"));
            control.SetBinding(JCChronometerControl.ActiveProperty, new Binding("Active"));
            control.SetBinding(JCChronometerControl.TimeProperty, new Binding("Time"));
            control.SetBinding(JCChronometerControl.IsEnabledProperty, new Binding("IsEnabled"));

            ToolBarItemControl = control;
        }
        #region Timer setup

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed is raised on a thread-pool thread, and the
        /// Time change and its notice come from that thread.
        /// </summary>
        private void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Tick();
        }

        #endregion

        #region IExecutableItem Members

        /// <summary>
        /// Implementation of the interface IJCToolbarItem.
        /// </summary>
        public FrameworkElement ToolBarItemControl
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand DoCommand
        {
            get;
            set;
        }

        #endregion

        public bool IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
            set
            {
                if(m_IsEnabled != value)
                {
                    m_IsEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        public TimeSpan TimeOffset
        {
            get
            {
                return m_TimeOffset;
            }
            set
            {
                if(m_TimeOffset != value)
                {
                    m_TimeOffset = value;
                    // Moves the anchor so that the elapsed time equals the new offset right now.
                    // Example: an offset of 00:10:00 set at 14:00:00 gives 13:50:00. A running
                    // timer keeps counting on from the offset.
                    m_StartAt = DateTime.Now.TimeOfDay - value;
                    Time = value;
                    NotifyPropertyChanged("TimeOffset");
                }
            }
        }

        public TimeSpan Time
        {
            get
            {
                return m_Time;
            }
            set
            {
                if(m_Time != value)
                {
                    m_Time = value;
                    NotifyPropertyChanged("Time");
                }
            }
        }

        public bool Active
        {
            get
            {
                // Active has no backing field or change notice of its own, which is why Start and
                // Stop notify "Active" explicitly.
                return m_Timer.Enabled;
            }
        }

        #region Commands

        /// <summary>
        /// Gets the start chronometer command.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                if(m_StartCommand == null)
                {
                    m_StartCommand = new RelayCommand((object x) => Start());
                }

                return m_StartCommand;
            }
        }

        /// <summary>
        /// Gets the stop chronometer command.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if(m_StopCommand == null)
                {
                    m_StopCommand = new RelayCommand((object x) => Stop());
                }

                return m_StopCommand;
            }
        }

        /// <summary>
        /// Gets the reset chronometer command.
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                if(m_ResetCommand == null)
                {
                    m_ResetCommand = new RelayCommand((object x) => Reset());
                }

                return m_ResetCommand;
            }
        }

        #endregion
        private void Start()
        {
            // The anchor is rebuilt from the current Time, so a restart after Stop resumes from
            // the frozen value and skips the paused interval.
            m_StartAt = DateTime.Now.TimeOfDay - Time;
            m_Timer.Start();
            NotifyPropertyChanged("Active");
        }

        private void Stop()
        {
            // The final value must be read before the timer stops, because once Active is false
            // GetNewTime returns the old Time.
            Time = GetNewTime();
            m_Timer.Stop();
            NotifyPropertyChanged("Active");
        }

        private void Reset()
        {
            // Reset leaves the timer as it is, so a running chronometer keeps counting on from
            // TimeOffset.
            m_StartAt = DateTime.Now.TimeOfDay - TimeOffset;
            Time = TimeOffset;
        }

        private void Tick()
        {
            // An Elapsed event that arrives after Stop finds Active false and leaves the frozen
            // Time alone.
            if(Active)
            {
                Time = GetNewTime();
            }
        }

        private TimeSpan GetNewTime()
        {
            // While running, the result is the time of day minus the anchor. When stopped, it
            // returns Time unchanged.
            return Active ? DateTime.Now.TimeOfDay - m_StartAt : Time;
        }
    }
}
