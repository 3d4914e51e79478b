/*
 * Keeps a single shared Business Connect session for the application: Login checks the feature
 * permission and module configuration, signs in to the module, builds the active-call view and
 * registers one presence subscription whose events are forwarded to that view. The session state
 * lives in instance fields of the singleton, so the context, view, subscription and logged flag
 * are shared by every caller. ShowActiveCallWindow runs Login with prompts before showing the
 * view, and Logout detaches the handlers and removes the subscription so that a later Login starts
 * over. CallPerson repeats the permission, configuration and sign-in checks against the context
 * stored by Login.
 */
using System;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class BusinessConnectManager : Singleton<BusinessConnectManager>
    {
        /// <summary>
        /// Does nothing when the feature is not granted or a session is already open; in the second
        /// case m_Context keeps the context of the earlier Login. With showPrompts false every
        /// failure returns silently, and with it true the user sees an error or a login dialog.
        /// </summary>
        public void Login(Context context, bool showPrompts = false)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.BusinessConnectFeature, 1, context) || m_Logged)
                return;

            // Stored before the module checks, so m_Context is set even when Login returns early
            // further down; CallPerson does nothing until this has run once.
            m_Context = context;
            BusinessConnectModule bc = BusinessConnectModule.GetBusinessConnectModule(context);
            if (bc == null || !bc.CanAccessModule())
            {
                if (showPrompts)
                    JCMsgBox.ShowError("La configuration initiale de Business Connect doit être effectué par un administrateur.");
                return;
            }

            try
            {
                // Any exception from the module's own login is discarded; whether a session exists
                // is decided only by the LoggedIn check below.
                bc.Login();
            }
            catch
            {
            }

            if (!bc.LoggedIn())
            {
                if (showPrompts)
                {
                    JCBusinessConnectLoginModel loginModel = new JCBusinessConnectLoginModel(context);
                    // Cancelling the dialog stops here; a confirmed dialog continues without
                    // asking LoggedIn again.
                    if (!loginModel.Showdialog()) return;
                }
                else return;
            }

            // A new view is created on each attempt that gets this far, before the subscription
            // step, so m_MainView stays set even when that step fails and m_Logged remains false.
            m_MainView = new BusinessConnectActiveCallView(context);

            try
            {
                if (m_SubscriptionService == null)
                {
                    m_SubscriptionService = bc.Platform.CreateSubscription(true);
                    // Subscribes to presence changes of the current account extension, with
                    // detailed telephony state requested.
                    m_SubscriptionService.EventFilters.Add("/restapi/v1.0/account/~/extension/~/presence?detailedTelephonyState=true");
                    m_SubscriptionService.ConnectEvent += m_SubscriptionService_ConnectEvent;
                    m_SubscriptionService.DisconnectEvent += m_SubscriptionService_DisconnectEvent;
                    m_SubscriptionService.ErrorEvent += m_SubscriptionService_ErrorEvent;
                    m_SubscriptionService.NotificationEvent += m_SubscriptionService_NotificationEvent;
                    // Register is called only after all four handlers are attached, so each event
                    // raised after registration already has a handler.
                    m_SubscriptionService.Register();
                }
            }
            catch (Exception err)
            {
                // The subscription reference is dropped and m_Logged stays false, so the next
                // Login builds a new subscription from scratch.
                m_SubscriptionService = null;
                if(showPrompts)
                    JCMsgBox.ShowError(err.Message);
                return;
            }

            // Set only at the end of the full path; every earlier return leaves it false so Login
            // can be retried.
            m_Logged = true;
        }

        /// <summary>
        /// Runs the same permission, configuration and sign-in checks as Login against the stored
        /// context, always with prompts. Nothing happens before Login has stored a context, and
        /// when no session can be opened it shows the login dialog and returns regardless of the
        /// dialog result.
        /// </summary>
        public void CallPerson(JCPhoneNumber number)
        {
            if (m_Context == null)
                return;

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.BusinessConnectFeature, 1, m_Context))
                return;

            BusinessConnectModule bc = BusinessConnectModule.GetBusinessConnectModule(m_Context);
            if (bc == null || !bc.CanAccessModule())
            {
                JCMsgBox.ShowError("La configuration initiale de Business Connect doit être effectué par un administrateur.");
                return;
            }

            try
            {
                bc.Login();
            }
            catch
            {
            }

            if (!bc.LoggedIn())
            {
                JCBusinessConnectLoginModel loginModel = new JCBusinessConnectLoginModel(m_Context);
                loginModel.Showdialog();
                return;
            }
        }

        /// <summary>
        /// The view is shown whenever m_MainView is set, which can be a view left by an earlier
        /// attempt even if this Login returned early.
        /// </summary>
        public void ShowActiveCallWindow(Context context)
        {
            Login(context, true);
            if (m_MainView != null)
            {
                m_MainView.ShowDialog();
            }
        }

        void m_SubscriptionService_NotificationEvent(object sender, SubscriptionEventArgs e)
        {
            // Each event kind has its own lock object, so notifications reach the view one at a
            // time while connect, disconnect and error events may run alongside them. Events
            // arriving before a view exists are dropped.
            lock (m_NotificationLock)
            {
                if (m_MainView != null)
                {
                    m_MainView.OnNotificationEvent(sender, e);
                }
            }
        }

        void m_SubscriptionService_ErrorEvent(object sender, SubscriptionEventArgs e)
        {
            lock (m_ErrorLock)
            {
                if (m_MainView != null)
                {
                    m_MainView.OnErrorEvent(sender, e);
                }
            }
        }
        
        void m_SubscriptionService_DisconnectEvent(object sender, SubscriptionEventArgs e)
        {
            lock (m_DisconnectLock)
            {
                if (m_MainView != null)
                {
                    m_MainView.OnDisconnectEvent(sender, e);
                }
            }
        }

        void m_SubscriptionService_ConnectEvent(object sender, SubscriptionEventArgs e)
        {
            lock (m_ConnectLock)
            {
                if (m_MainView != null)
                {
                    m_MainView.OnConnectEvent(sender, e);
                }
            }
        }

        /// <summary>
        /// Handlers are removed before Remove so the view receives nothing more from this
        /// subscription, and the field is cleared so a later Login creates a fresh one.
        /// </summary>
        public void Logout()
        {
            // m_Logged is cleared after logout, so a later Login subscribes again.
            if (m_Logged)
            {
                if (m_SubscriptionService != null)
                {
                    m_SubscriptionService.ConnectEvent -= m_SubscriptionService_ConnectEvent;
                    m_SubscriptionService.DisconnectEvent -= m_SubscriptionService_DisconnectEvent;
                    m_SubscriptionService.ErrorEvent -= m_SubscriptionService_ErrorEvent;
                    m_SubscriptionService.NotificationEvent -= m_SubscriptionService_NotificationEvent;
                    m_SubscriptionService.Remove();
                    m_SubscriptionService = null;
                }
                m_Logged = false;
            }
        }

        private object m_ConnectLock = new object();
        private object m_DisconnectLock = new object();
        private object m_NotificationLock = new object();
        private object m_ErrorLock = new object();

        private Context m_Context;
        private SubscriptionService m_SubscriptionService;

        private BusinessConnectActiveCallView m_MainView;
        /// <summary>
        /// True only between a fully successful Login and the next Logout; Login returns
        /// immediately while it is set.
        /// </summary>
        private bool m_Logged;
    }
}
