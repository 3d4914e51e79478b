/*
 * Runs a single phone call window. CallPerson checks permission and module access, makes sure the
 * module is logged in, then calls Initialize, ShowDialog and Dispose in that order. Initialize
 * registers one presence subscription and builds the user and third-party participants. Each
 * notification is parsed under a lock and matched to an inbound call from the third party's
 * number. The match sets InboundCallStatus and drives a one-second timer that accumulates
 * CallTotalTime. The toolbar button opens an intervention editor prefilled with the call's start
 * and duration, and while it is open, changes to CallTotalTime also move its activity end time.
 */
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCBusinessConnectCallModel : OBVATO.Core.UI.JCCoreView, IJCToolbarMenu
    {
         
        #region Fields

        /// <summary>
        /// Status of the matched call in the previous notification. The timer only starts when
        /// CallConnected follows Ringing.
        /// </summary>
        private TelephonyStatus m_PreviousTelephonyStatus;
        /// <summary>
        /// Notification timestamp at which the call connected. It is the base for both the final
        /// duration and the intervention's start time.
        /// </summary>
        private DateTime m_ConnectionStartTime;
        /// <summary>
        /// Call duration. It grows by one second per timer tick and is replaced at hang-up by the
        /// exact timestamp difference.
        /// </summary>
        private TimeSpan m_CallTotalTime;


        private JCBCCallParticipantModel m_ParticipantA;
        private JCBCCallParticipantModel m_ParticipantB;

        private TelephonyStatus m_InboundCallStatus;
        private TelephonyStatus m_OutboundCallStatus;

        /// <summary>
        /// Serializes notification handling. Timer ticks do not take this lock.
        /// </summary>
        private object m_NotificationLock = new object();

        private SubscriptionService m_SubcribtionService;

        /// <summary>
        /// System.Timers.Timer with no synchronizing object, so Elapsed fires on a thread-pool
        /// thread and not on the UI thread.
        /// </summary>
        private Timer m_Timer;

        /// <summary>
        /// Non-null only while CreateIntervention's modal editor is open. The CallTotalTime setter
        /// checks for null before touching it.
        /// </summary>
        private JCMatterForInterventionCollectionModel m_MatterForInterventionModel;

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;


        #endregion

        #region Constructor


        public JCBusinessConnectCallModel(Context context) : base(context)
        {
            m_PreviousTelephonyStatus = TelephonyStatus.NoCall;
            m_InboundCallStatus = m_OutboundCallStatus = TelephonyStatus.NoCall;


            // The timer is created stopped and only starts from the notification handler.
            m_Timer = new System.Timers.Timer();
            m_Timer.AutoReset = true;
            m_Timer.Interval = 1000;
            m_Timer.Elapsed += m_Timer_Elapsed;



        }


        public void Initialize(JCPhoneNumber number, Actor actor)
        {


            var module = BusinessConnectModule.GetBusinessConnectModule(Context);

            // The subscription is created once per instance, so later Initialize calls reuse it
            // and only rebuild the participants. Dispose clears the field, so a following
            // Initialize registers a new one.
            if (m_SubcribtionService == null)
            {
                m_SubcribtionService = module.Platform.CreateSubscription(rateLimited: true, register: true);
                // Asks for presence events with detailed telephony state for the current account's
                // own extension. The notification handler checks that the event path ends with the
                // same suffix.
                m_SubcribtionService.EventFilters.Add($"/restapi/v1.0/account/~/extension/~/presence?detailedTelephonyState=true");


                m_SubcribtionService.NotificationEvent += sub_NotificationEvent;
                m_SubcribtionService.ErrorEvent += M_SubcribtionService_ErrorEvent;

                // Both handlers are attached before Register, so they are in place for any event
                // raised once registration is done.
                m_SubcribtionService.Register();

            }

            this.UserParticipant = GetUserParticipant();
            this.ThirdPartyParticipant = GetThirdPartyParticipant(number, actor);

        }

        private void M_SubcribtionService_ErrorEvent(object sender, SubscriptionEventArgs e)
        {
            JCMsgBox.ShowError(e.Message.ToString());
        }


        #endregion


        #region Methods

        public void ShowDialog()
        {
            var newWindow = new JCEmptyWindow()
            {
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
            };

            // Blocks until the window closes, and the modal result is ignored.
            this.ContainerManager.ShowModal(newWindow, Business.UI.BUIStrings.BusinessConnectCaption, this.ControlView, this);

        }

        public void Dispose()
        {
            // Detaches both handlers before removing the subscription. The field is then nulled,
            // so a second call does nothing.
            if (m_SubcribtionService != null)
            {
                m_SubcribtionService.NotificationEvent -= sub_NotificationEvent;
                m_SubcribtionService.ErrorEvent -= M_SubcribtionService_ErrorEvent;
                m_SubcribtionService.Remove();

                m_SubcribtionService = null;

            }
        }

        #endregion

        #region Properties


        public OBVATO.Core.DataObjects.Matter MatterRef { get; set; }


        /// <summary>
        /// The setter only acts on a real change. With an open intervention whose activity starts
        /// at 10:00:00, a total of 00:03:20 sets its EndTime to 10:03:20.
        /// </summary>
        public TimeSpan CallTotalTime
        {
            get
            {
                return m_CallTotalTime;
            }
            set
            {
                if (m_CallTotalTime != value)
                {
                    m_CallTotalTime = value;

                    if (m_MatterForInterventionModel != null)
                    {
                        if (m_MatterForInterventionModel.ActivityModel != null)
                        {
                            if (m_MatterForInterventionModel.ActivityModel.Activity != null)
                            {
                                m_MatterForInterventionModel.ActivityModel.Activity.EndTime = m_MatterForInterventionModel.ActivityModel.Activity.StartTime + m_CallTotalTime;
                            }

                        }
                    }

                    // Timer ticks reach this setter off the UI thread, so the notification is
                    // raised from that thread too.
                    NotifyPropertyChanged(nameof(CallTotalTime));
                }
            }
        }



        public JCBCCallParticipantModel UserParticipant
        {
            get
            {
                return m_ParticipantA;
            }
            set
            {
                if (m_ParticipantA != value)
                {
                    m_ParticipantA = value;
                    NotifyPropertyChanged(nameof(this.UserParticipant));
                }
            }
        }





        public JCBCCallParticipantModel ThirdPartyParticipant
        {
            get
            {
                return m_ParticipantB;
            }
            set
            {
                if (m_ParticipantB != value)
                {
                    m_ParticipantB = value;
                    NotifyPropertyChanged(nameof(this.ThirdPartyParticipant));
                }
            }
        }



        public TelephonyStatus InboundCallStatus
        {
            get
            {
                return m_InboundCallStatus;
            }
            set
            {
                if (m_InboundCallStatus != value)
                {
                    m_InboundCallStatus = value;
                    NotifyPropertyChanged(nameof(this.InboundCallStatus));
                }
            }
        }

        public TelephonyStatus OutboundCallStatus
        {
            get
            {
                return m_OutboundCallStatus;
            }
            set
            {
                if (m_OutboundCallStatus != value)
                {
                    m_OutboundCallStatus = value;
                    NotifyPropertyChanged(nameof(this.OutboundCallStatus));
                }
            }
        }

        #endregion



        #region protected/private methods


        protected override FrameworkElement GetDefaultControl()
        {
            System.Windows.FrameworkElement control = new JCBusinessConnectCallControl();
            control.DataContext = this;

            return control;
        }


        #endregion

        #region Events



        private void sub_NotificationEvent(object sender, SubscriptionEventArgs e)
        {
            lock (m_NotificationLock)
            {
                // The outer payload is parsed first. Its Body is then parsed again as a detailed
                // presence event.
                NotificationPayload payload = JsonConvert.DeserializeObject<NotificationPayload>(e.Message.ToString());

                if (payload.Event.EndsWith($"presence?detailedTelephonyState=true"))
                {

                    var eventBody = JsonConvert.DeserializeObject<DetailedPresenceEvent>(payload.Body.ToString());

                    // A notification with no active calls leaves every status and the timer
                    // unchanged.
                    if (eventBody.ActiveCalls != null && eventBody.ActiveCalls.Any())
                    {

                        // UserParticipant.PhoneNumber is set to null in GetUserParticipant; while
                        // it is null, any inbound call on the user's own extension matches on the
                        // user side.
                        var activeCall = eventBody.ActiveCalls.FirstOrDefault(x => x.Direction == Direction.Inbound && (UserParticipant.PhoneNumber == null || x.To.Contains(UserParticipant.PhoneNumber.NationalNumber)) && x.From.Contains(ThirdPartyParticipant.PhoneNumber.NationalNumber));

                        // Only the first inbound call that matches both sides is used. Events with
                        // no match are ignored, and m_PreviousTelephonyStatus is left as it was.
                        if (activeCall != null)
                        {

                            InboundCallStatus = activeCall.TelephonyStatus;

                            // Example: Ringing, then CallConnected at time T, starts the timer
                            // from T. A later NoCall at T+200s stops it and sets CallTotalTime to
                            // 200s. If CallConnected arrives without a Ringing just before it, the
                            // timer does not start.
                            if (activeCall.TelephonyStatus == TelephonyStatus.CallConnected)
                            {
                                if (m_PreviousTelephonyStatus == TelephonyStatus.Ringing)
                                {
                                    m_ConnectionStartTime = payload.Timestamp;
                                    m_Timer.Start();
                                }
                            }
                            else if (activeCall.TelephonyStatus == TelephonyStatus.NoCall)
                            {
                                if (m_Timer.Enabled)
                                {
                                    m_Timer.Stop();
                                    // The exact difference between timestamps overwrites the total
                                    // built up from ticks.
                                    CallTotalTime = (payload.Timestamp - m_ConnectionStartTime);
                                }
                            }
                            // Recorded for each matched event, so a repeated CallConnected does
                            // not restart the timer.
                            m_PreviousTelephonyStatus = activeCall.TelephonyStatus;

                        }

                    }

                }
            }
        }


        /// <summary>
        /// Resolves a display name through login, then actor, and falls back to CurrentUserCode or
        /// "(?)" at each failed step. PhoneNumber stays null in every case, so the call matcher
        /// accepts any called number on the user side.
        /// </summary>
        private JCBCCallParticipantModel GetUserParticipant()
        {
            var bcModule = BusinessConnectModule.GetBusinessConnectModule(Context);

            JCBCCallParticipantModel p = new JCBCCallParticipantModel();
            p.PhoneNumber = null;
            if (Context.CurrentLoginId > 0)
            {
                var userLogin = Singleton<UserLoginCreator>.Instance.Create(Context.CurrentLoginId, Context);

                if (userLogin != null)
                {
                    if (userLogin.ActorId > 0)
                    {
                        var actor = Singleton<ActorCreator>.Instance.Create(userLogin.ActorId, Context);
                        if (actor != null)
                        {
                            p.DisplayName = actor.DisplayName;
                            p.ActorRef = actor;
                            return p;
                        }
                    }
                }
            }

            p.DisplayName = Context.CurrentUserCode ?? "(?)";
            return p;

        }

        /// <summary>
        /// The actor is optional, but the number is always assigned. The notification matcher reads
        /// the number's NationalNumber.
        /// </summary>
        private JCBCCallParticipantModel GetThirdPartyParticipant(JCPhoneNumber number, Actor actor)
        {
            JCBCCallParticipantModel p = new JCBCCallParticipantModel();

            if (actor != null)
            {
                p.DisplayName = actor.DisplayName;
                p.ActorRef = actor;

            }
            p.PhoneNumber = number;

            return p;

        }

        private void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Adds one second per tick on the timer thread, through the setter, so the
            // intervention end time follows.
            CallTotalTime = CallTotalTime.Add(TimeSpan.FromSeconds(1));
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Without permission the method returns silently. If the module is missing or not
        /// configured, an error is shown instead.
        /// </summary>
        public void CallPerson(JCPhoneNumber number, Actor actor)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-911, 1, this.Context) == false)
            {
                return;
            }

            //  avoir acces au module 
            var bcModule = BusinessConnectModule.GetBusinessConnectModule(this.Context);

            if (bcModule == null || bcModule.CanAccessModule() == false)
            {
                JCMsgBox.ShowError("La configuration initiale de Business Connect doit être effectué par un administrateur.");
                return;
            }

            // s'assurer de la connexion
            try
            {
                // Any login exception is discarded. The LoggedIn check below decides whether the
                // user is asked for credentials.
                bcModule.Login(true);
            }
            catch
            {

            }

            if (bcModule.LoggedIn() == false)
            {
                var bcLogin = new JCBusinessConnectLoginModel(this.Context);

                // If the login dialog is cancelled or fails, the call window is never opened.
                if (bcLogin.Showdialog() == false)
                {
                    return;
                }
            }

            // executer la fentre d'appel business connect
            try
            {
                // The three steps must run in this order: the subscription and participants exist
                // before the window shows, and are removed after it closes.
                this.Initialize(number, actor);
                this.ShowDialog();
                this.Dispose();
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
            }
        }

        #endregion



        #region Toolbars

        /// <summary>
        /// Requires a separate permission. Missing matter or actor ids are passed as 0. The
        /// editor's activity is prefilled from the call times, shown modally, then detached and the
        /// field cleared, so later CallTotalTime changes stop touching it.
        /// </summary>
        private void CreateIntervention()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-717, 1, this.Context) == false)
            {
                JCMsgBox.ShowError(OBVATO.Core.UI.UIStrings.InvalidReadRights);
                return;
            }


            m_MatterForInterventionModel = new JCMatterForInterventionCollectionModel(this.Context, null, this.MatterRef != null ? this.MatterRef.Id : 0, this.ThirdPartyParticipant.ActorRef != null ? this.ThirdPartyParticipant.ActorRef.Id : 0)
            {
            };

            m_MatterForInterventionModel.InitializeAsync();

            // Example: connection at 10:00:00 with a total of 00:05:00 gives an activity from
            // 10:00:00 to 10:05:00.
            m_MatterForInterventionModel.ActivityModel.Activity.StartTime = m_ConnectionStartTime;
            m_MatterForInterventionModel.ActivityModel.Activity.EndTime = m_ConnectionStartTime + CallTotalTime;

            m_MatterForInterventionModel.ContainerManager.ShowModal(new Core.UI.JCEmptyWindow(), BUIStrings.ActivityWindowTitle, m_MatterForInterventionModel.ControlView, m_MatterForInterventionModel);

            // Runs only after the modal editor closes. Clearing the model and detaching the
            // collection comes before the field is dropped.
            m_MatterForInterventionModel.ActivityModel.Model = null;
            m_MatterForInterventionModel.DetachCollection();
            m_MatterForInterventionModel = null;


        }


        /// <summary>
        /// Gets the fixed left menu items.
        /// </summary>
        /// <value>
        /// The left toolbar items.
        /// </value>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Created empty on first access, and no items are ever added here.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Gets the fixed right menu items.
        /// </summary>
        /// <value>
        /// The right toolbar items.
        /// </value>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                // Built once, on first access, with a single time-sheet button whose command opens
                // the intervention editor.
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TimeSheetButton"] as System.Windows.Style,
                        new RelayCommand(param => CreateIntervention()), ""));
                }
                return m_RightToolbarItems;
            }
        }

        #endregion
    }
}
