/*
 * Obtains an authenticated client for the RENBEDOR service and reports its errors. Both
 * InitializeService overloads construct a client, check its stored credentials and, when they are
 * not valid, show a login dialog, returning null if that authentication does not succeed; the
 * second overload runs the construction and check in a background task behind a progress spinner.
 * ShowServiceErrorMsg shows raw error lines in development and otherwise a generic support message
 * plus a log entry.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.RENBEDOR;
using OBVATO.ESCCRAC.UI;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    public class JCESCServiceHelper
    {

        public static RENBEDOR.RENBEDOR InitializeService(Context context)
        {
            RENBEDOR.RENBEDOR RENBEDORClient = new RENBEDOR.RENBEDOR(context, true);
            if (!RENBEDORClient.ValidateCredentials())
            {
                JCESCLoginModel mdl = new JCESCLoginModel(RENBEDORClient, context);
                mdl.ShowDialog();
                // When the dialog does not report success the caller receives null instead of an
                // unauthenticated client, so every caller must check the result.
                if (!mdl.AuthentificationSuccess)
                {
                    return null;
                }
            }

            return RENBEDORClient;
        }

        public static RENBEDOR.RENBEDOR InitializeService(Context context, JCContainerManager container)
        {
            RENBEDOR.RENBEDOR RENBEDORClient = null;
            bool CredentialsIsValid = false;
            var m_Progress = new JCProgressModel(new JCProgress(), null);
            // The spinner is owned by the container's window only when that container is a Window;
            // otherwise the as-cast leaves the owner null.
            m_Progress.ControlView = new JCSpinner { SpinnerOwner = container.ContainerModel.Container as Window };
            m_Progress.Title = "Authentification au service";
            m_Progress.Progress.Description =
               BUIStrings.WaitingServices;
            m_Progress.OnStartAction = () =>
            {
                // The chain builds the client, then validates it, then ends the progress.
                // ContinueWith without options runs after a faulted step too, so End is still
                // reached when construction or validation throws, and CredentialsIsValid then
                // stays false.
                Task.Factory.StartNew(() => RENBEDORClient = new RENBEDOR.RENBEDOR(context, true)).ContinueWith(x => CredentialsIsValid = RENBEDORClient.ValidateCredentials()).ContinueWith(x => m_Progress.End());
            };
            // The outcome is read from the two captured variables once Start returns.
            m_Progress.Start();

            // authenticate to the service
            if (!CredentialsIsValid)
            {
                // RENBEDORClient may still be null here if its construction failed in the background
                // task.
                JCESCLoginModel mdl = new JCESCLoginModel(RENBEDORClient, context);
                mdl.ShowDialog();
                if (!mdl.AuthentificationSuccess)
                {
                    return null;
                }
            }

            return RENBEDORClient;
        }

        public static void ShowServiceErrorMsg(JCESCBaseResult result, Context context, RENBEDOR.RENBEDOR RENBEDORClient = null)
        {
            // Without a client passed in, one is created only to ask whether the context is a
            // development client.
            if (RENBEDORClient == null)
            {
                RENBEDORClient = new RENBEDOR.RENBEDOR(context, true);
            }

            // In development the raw error lines are shown and nothing is logged; elsewhere the
            // user sees only a generic message and the details go to the log as title:errors.
            if (RENBEDORClient.IsJCClientInDev(context))
            {
                JCMsgBox.ShowError(string.Join(Environment.NewLine, result.Error));
                return;
            }

            JCMsgBox.ShowError(OBVATO.SYRANOR.SYRANORStrings.ErrorContactSupportTechnique);
            Log.Error($"{result.LogErrorTitleName}:{string.Join(Environment.NewLine, result.Error)}");
        }

        private static Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null) m_logger = Logger.GetLogger("JCESCServiceHelper");
                return m_logger;
            }
        }

        private static Logger m_logger;
    }
}
