/*
 * Drives a non-modal window that follows the user's active phone call from telephony presence
 * notifications. OnNotificationEvent parses the JSON payload. When the payload is a detailed
 * presence event with active calls, it moves to the UI thread to update the model, track call
 * timing, and show or reactivate the window. A one-second timer adds to CallTotalTime, and each
 * change to that total is pushed into any time entry being edited. The called actor drives both
 * the lazily loaded actor–matter list and the matter criteria used by the toolbar actions.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Business.UI
{
	public class BusinessConnectActiveCallView : JCCoreView, IJCToolbarMenu
	{
		JCActorMatterCollectionModel m_ActorMatterCollectionModel;
		ActivityTimeModel m_TimeEntry;
		ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
		JCBCMainModel m_Model;
		/// <summary>
		/// Once started, the timer ticks every second, and each tick adds one second to
		/// Model.CallTotalTime.
		/// </summary>
		System.Timers.Timer m_Timer;
		/// <summary>
		/// Holds the status from the previous presence event, so the handler can detect the
		/// transition from Call to Idle.
		/// </summary>
		TelephonyStatus m_PreviousStatus;

		public BusinessConnectActiveCallView(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
		{
			ModelUniqueTag = "BusinessConnectActiveCallView";
			
			m_Timer = new System.Timers.Timer();
			m_Timer.AutoReset = true;
			m_Timer.Interval = 1000;
			m_Timer.Elapsed += m_Timer_Elapsed;
			
		}

		/// <summary>
		/// A single window is shared through the Context key, so repeated calls only restore and
		/// activate it. The key is cleared when the container closes, and the next call then
		/// creates a new window.
		/// </summary>
		public void ShowDialog()
		{
			JCCoreWindow win = null;

			win = Context["BusinessConnectWindow"] as JCCoreWindow;

			if (win == null)
			{
				win = new JCEmptyWindow();
				Context["BusinessConnectWindow"] = win;
				ContainerManager.ShowNonModal(win, "Business connect", ControlView, this);
				// Uses a weak subscription to the container's close event; the handler removes
				// itself after clearing the Context entry.
				WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
			}
			else
			{
				if (win.WindowState == WindowState.Minimized)
					win.WindowState = WindowState.Normal;
				win.Activate();
			}
		}

		/// <summary>
		/// Created on first access. The two handlers attached here keep the time entry and the
		/// actor–matter list in step with the model.
		/// </summary>
		public JCBCMainModel Model
		{
			get
			{
				if (m_Model == null)
				{
					m_Model = new JCBCMainModel(Context);
					m_Model.PropertyChanged += m_Model_PropertyChanged;
					m_Model.ActiveCall.To.PropertyChanged += To_PropertyChanged;
				}
				return m_Model;
			}
		}

		/// <summary>
		/// Nothing is loaded while the call's counterpart has no actor. Otherwise the relationships
		/// for that actor id are loaded on first access, or reloaded into the existing model if its
		/// collection is null. To_PropertyChanged drops the cached model when the actor changes, so
		/// the next read loads the new actor's matters.
		/// </summary>
		public JCActorMatterCollectionModel ActorMatterCollectionModel
		{
			get
			{
				if (Model.ActiveCall.To.ActorRef != null)
				{
					int id = Model.ActiveCall.To.ActorRef.Id;
					if (m_ActorMatterCollectionModel == null)
					{
						var relationships = new ActorMatterReport(Context);
						relationships.Load(new Criterion(null, ActorMatterReportAttributes.ActorId, id));
						m_ActorMatterCollectionModel = new JCActorMatterCollectionModel(relationships, Context);
					}
					else if (m_ActorMatterCollectionModel.Collection == null)
					{
						var relationships = new ActorMatterReport(Context);
						relationships.Load(new Criterion(null, ActorMatterReportAttributes.ActorId, id));
						m_ActorMatterCollectionModel.Collection = relationships;
					}
				}

				return m_ActorMatterCollectionModel;
			}
		}

		private void m_Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The conversion uses TotalHours as a decimal, e.g. 90 seconds of call time becomes an
			// ElapsedTime of 0.025.
			if (e.PropertyName == "CallTotalTime")
				if(m_TimeEntry != null)
					m_TimeEntry.ElapsedTime = (decimal)Model.CallTotalTime.TotalHours;
		}

		void To_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ActorRef")
			{
				if (m_ActorMatterCollectionModel != null)
				{
					// Detach and drop the cached list so the getter reloads matters for the new
					// actor, then tell bindings to re-read it.
					m_ActorMatterCollectionModel.DetachCollection();
					m_ActorMatterCollectionModel = null;
				}
				NotifyPropertyChanged("ActorMatterCollectionModel");
			}
		}
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new JCBusinessConnectMainControl();
			control.DataContext = this;
			return control;
		}

		private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
		{
			Context["BusinessConnectWindow"] = null;
			WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
		}

		internal void OnNotificationEvent(object sender, SubscriptionEventArgs e)
		{
			var message = e.Message.ToString();

			NotificationPayload payload = JsonConvert.DeserializeObject<NotificationPayload>(message);
			// Only the detailed presence event is handled, matched by its name's suffix. Other
			// notifications are ignored, and so are presence events without active calls.
			if (payload.Event.EndsWith("presence?detailedTelephonyState=true"))
			{
				var detailedPresence = JsonConvert.DeserializeObject<DetailedPresenceEvent>(payload.Body.ToString());

				if ((detailedPresence.ActiveCalls != null) && detailedPresence.ActiveCalls.Any())
				{
					// Model changes and window display run on the UI thread. Any exception thrown
					// there is shown as an error message.
					JCUIDispatcher.ExecuteUI(() =>
					{
						try
						{
							Model.UpdateCallEvent(detailedPresence);

							if (detailedPresence.TelephonyStatus == TelephonyStatus.Idle)
							{
								// Moving from Call to Idle starts timing: the start time is taken
								// from the payload timestamp and the total is reset before the
								// timer runs.
								if (m_PreviousStatus == TelephonyStatus.Call)
								{
									Model.StartTime = payload.Timestamp;
									Model.CallTotalTime = TimeSpan.Zero;
									m_Timer.Start();
								}
							}
							else if (detailedPresence.TelephonyStatus == TelephonyStatus.Connected)
							{
								// On Connected the timer stops and the total is recomputed from
								// timestamps, replacing the per-second count. For example, a start
								// 210 seconds before the payload timestamp gives 00:03:30.
								m_Timer.Stop();
								Model.CallTotalTime = payload.Timestamp - Model.StartTime;
							}

							// Recorded after the checks above, so the next event compares against
							// this one's status.
							m_PreviousStatus = detailedPresence.TelephonyStatus;

							// Every handled event shows the window; the first one creates it.
							ShowDialog();
						}
						catch (Exception ex)
						{
							JCMsgBox.ShowError(ex.Message);
						}
					});
				}
			}
		}

		void m_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Model.CallTotalTime = Model.CallTotalTime.Add(TimeSpan.FromSeconds(1));
		}


		internal void OnErrorEvent(object sender, SubscriptionEventArgs e)
		{
			JCMsgBox.ShowError(e.Message.ToString());
		}

		internal void OnDisconnectEvent(object sender, SubscriptionEventArgs e)
		{
			// A disconnect closes the window on the UI thread, and
			// ContainerModel_OnContainerClosed then clears the shared window entry.
			JCUIDispatcher.ExecuteUI(() =>
			{
				ContainerManager.CloseContainer(true);
			});
		}

		internal void OnConnectEvent(object sender, SubscriptionEventArgs e)
		{

		}

		/// <summary>
		/// Creates an activity on the first chosen matter, starting at the call's start time, with
		/// a time entry for the current user holding the call duration so far. m_TimeEntry is kept
		/// while the edit dialog is open, so m_Model_PropertyChanged keeps updating its
		/// ElapsedTime, and it is cleared once the dialog returns.
		/// </summary>
		private void CreateIntervention()
		{
			var matters = MatterHelper.SelectMatters(Context, GetMatterCriteria(), true);
			if((matters != null) && (matters.Count > 0))
			{
				var intervention = BTActivity.CreateActivity(matters.First(), Context);

				intervention.StartTime = Model.StartTime;
				m_TimeEntry = new ActivityTimeModel(new ActivityTime(Context) { Actor = Context.GetCurrentUser(), ElapsedTime = (decimal)Model.CallTotalTime.TotalHours });
				var editView = new ActivityModel(intervention);
				editView.Times.Add(m_TimeEntry);
				var activityView = new ActivityEditView(editView, matters.ToArray(), Context);
				activityView.ShowDialog();
				activityView.Model = null;
				m_TimeEntry = null;
			}
		}

		/// <summary>
		/// Lets the user pick a call log, then a matter, then a target file named after the call's
		/// session id with a WAV filter. It then prepares a download manager with a bearer
		/// Authorization header from the platform's access token and reports the manager's
		/// LastError if one is set.
		/// </summary>
		private void SaveCallRecording()
		{
			var businessConnect = BusinessConnectModule.GetBusinessConnectModule(Context);
			var callLogs = BTBCCall.GetIndexedBCCalls(Context);
			if(callLogs != null)
			{
				JCBCCallLogCollectionView view = new JCBCCallLogCollectionView(callLogs, Context);
				view.CloseOnSelect = true;
				if (view.ShowDialog())
				{
					var callLog = view.GetSelectedCallLog();
					if(callLog != null)
					{
						var matter = MatterHelper.SelectMatter(Context, GetMatterCriteria(), true);
						if (matter != null)
						{
							var jaltetroView = JCJaltetroFileHelper.GetExistingOrNewFileModel("Recording_" + Model.ActiveCall.SessionId + ".wav", Context);
							jaltetroView.Extensions.Add(new FileExtensionFilter("WAV", ".wav"));
							if(JCJaltetroFileHelper.AskNewFile_Matter(jaltetroView, matter.Id))
							{
								var filename = jaltetroView.PhysicalName;
								var downloadManager = new JCDownloadManager(JCWindowHelper.GetActiveWndow(), true);
								downloadManager.WebClient.Headers[HttpRequestHeader.Authorization] = string.Format("Bearer {0}", businessConnect.Platform.Auth.AccessToken);
								if(downloadManager.LastError != null)
								{
									JCMsgBox.ShowError(downloadManager.LastError.Message);
									return;
								}
							}
						}
					}
				}
			}
			else
				JCMsgBox.ShowInfo("No recordings found");
		}

		private bool CanSaveCallRecording()
		{
			return true;
		}

		/// <summary>
		/// Builds an Id IN criterion over the matters linked to the called actor; for example,
		/// links to matters 4 and 9 give Id IN (4, 9). Returns null when there is no actor or no
		/// linked matter.
		/// </summary>
		private ICriteria GetMatterCriteria()
		{
			ICriteria criteria = null;

			if(Model.ActiveCall.To.ActorRef != null)
			{
				var matterActors = new IndexedMatterActorCollection(Context);
				matterActors.Load(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, Model.ActiveCall.To.ActorRef.Id));
				var matterIds = matterActors.Select((x) => x.MatterId).ToArray();
				if(matterIds.Length > 0)
					criteria = new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In);
			}

			return criteria;
		}

		#region IJCToolbarMenu implementation

		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
				}
				return m_LeftToolbarItems;
			}
		}

		public ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				// Built once: the first button runs SaveCallRecording and the second runs
				// CreateIntervention. The left toolbar stays empty.
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ListButton"] as Style, new RelayCommand((x) => { SaveCallRecording(); }, (x) => { return CanSaveCallRecording(); })));
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TimeSheetButton"] as Style, new RelayCommand((x) => { CreateIntervention(); })));
				}
				return m_RightToolbarItems;
			}
		}

		#endregion
	}
}
