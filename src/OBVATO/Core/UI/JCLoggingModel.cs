using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCLoggingModel : JCCoreView
	{
		private ObservableCollection<LogEventInfo> m_LogEvents;

		private MemoryEventTarget m_logEventTarget;

		/// <summary>
		/// 
		/// </summary>
		public JCLoggingModel(Context context,JCContainerManager containerManager) : base(context, containerManager) 
		{
			// Every dialog run reuses this one collection; StartListening clears it instead of
			// replacing it, so the bound view keeps its reference.
			m_LogEvents = new ObservableCollection<LogEventInfo>();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="title"></param>
		/// <param name="action"></param>
		public void ShowDialog(string title, Action action)
		{
			// Listening starts before the task so its first messages are caught. ShowModal blocks
			// until the window closes, and only then is the handler removed, even if the task is
			// still running.
			StartListening();
			Task.Run(action);
			ContainerManager.ShowModal(new JCEmptyWindow() { Height = 500, Width = 800 }, title, ControlView, this);
			StopListening();
		}

		/// <summary>
		/// 
		/// </summary>
		public void StartListening()
		{
			if (m_logEventTarget == null)
			{
				m_logEventTarget = new MemoryEventTarget();
				// The memory target is created and registered with NLog only once per model, at
				// Info level and above; later calls only reattach the handler.
				SimpleConfigurator.ConfigureForTargetLogging(m_logEventTarget, NLog.LogLevel.Info);
			}

			this.LogEvents.Clear();

			// Each call adds the handler again, so every StartListening needs exactly one
			// StopListening or each message is added twice.
			m_logEventTarget.EventReceived += logEventTarget_EventReceived;
		}

		/// <summary>
		/// 
		/// </summary>
		public void StopListening()
		{
			// Throws if StartListening was never called, since the target is created there.
			m_logEventTarget.EventReceived -= logEventTarget_EventReceived;
		}

		/// <summary>
		/// 
		/// </summary>
		public ObservableCollection<LogEventInfo> LogEvents { get { return m_LogEvents; } }

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		protected override System.Windows.FrameworkElement GetDefaultControl()
		{
			return new JCLoggingControl() { DataContext = this };
		}

		#region Event Handlers

		private void logEventTarget_EventReceived(LogEventInfo obj)
		{
			// Log events arrive on the logging thread, while the bound collection may only change
			// on the UI thread, so the add is queued there without waiting for it to run.
			Singleton<JCUIDispatcher>.Instance.Current.BeginInvoke(
				new Action(() =>
				{
					LogEvents.Add(obj);
				}));
		}
		#endregion
	}
}
