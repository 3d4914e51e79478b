/*
 * Runs the SOQUIJ startup checks on a background task while a spinner is shown over the container
 * window, then acts on the results. The task checks version support, tries to log in and fetches
 * the service warning file, writing to locals captured by the lambdas. The continuation ends the
 * progress. After Start returns, HandleSoquijLaunch turns those locals into an error box, a login
 * dialog or a warning dialog. The result is true only when neither a version nor a login error was
 * recorded.
 */
using System.Threading.Tasks;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.Types;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public static class SoquijHelper
    {
        public static bool LaunchSoquij(SoquijLoginModel model, JCContainerManager container, Context context)
        {
            string errorMsg = string.Empty;
            bool versionError = false;
            bool loginError = false;
            JCSoquijHtmlFile warningfile = null;
            var m_Progress = new JCProgressModel(new JCProgress(), null);
            m_Progress.ControlView = new JCSpinner()
            {
                SpinnerOwner = container.ContainerModel.Container as System.Windows.Window
            };
            m_Progress.Title = "SOQUIJ Service";
            m_Progress.Progress.Description = BUIStrings.WaitingServices;
            m_Progress.OnStartAction = () =>
            {
                var task = Task.Factory.StartNew(() =>
                {
                    // errorMsg is filled through ref. The login is still attempted after a version
                    // failure, so both flags can end up set.
                    if (!BTSoquij.IsSoquibrataBexSupported(context, ref errorMsg))
                        versionError = true;

                    if (!model.LogInSoquij())
                        loginError = true;

                    warningfile = BTSoquij.GetOperationServiceHtmlFile(context);
                }).ContinueWith(x =>
                {
                    // An exception from any step is reported as a version error carrying the base
                    // exception's message, so a login failure that throws shows an error box and
                    // not the login dialog.
                    if (x.IsFaulted)
                    {
                        errorMsg = x.Exception.GetBaseException().Message;
                        versionError = true;
                    }
                    m_Progress.End();
                });
            };

            m_Progress.Start();

            return HandleSoquijLaunch(versionError, loginError, warningfile, model, errorMsg, context);
        }
        
        /// <summary>
        /// Version errors take precedence over login errors, and the warning is only considered
        /// when both checks passed.
        /// </summary>
        private static bool HandleSoquijLaunch(bool versionError, bool loginError, JCSoquijHtmlFile warningfile, SoquijLoginModel model, string errorMsg, Context context)
        {
            if (versionError)
            {
                JCMsgBox.ShowError(errorMsg);
                return false;
            }

            if (loginError)
            {
                SoquijLoginView vSoquijLogin = new SoquijLoginView(model, context);
                vSoquijLogin.ShowDialog();
                return(false);
            }
            else
            {
                // The first file only decides whether to warn. The dialog shows a newly fetched
                // copy and is skipped if that copy is empty.
                if (warningfile != null && !string.IsNullOrEmpty(warningfile.Content))
                {
                    JCSoquijHtmlFile htmlServiceFile = BTSoquij.GetOperationServiceHtmlFile(context);
                    if (htmlServiceFile != null && !string.IsNullOrEmpty(htmlServiceFile.Content))
                    {
                        var response = new JCSoquijResponse(htmlServiceFile);
                        SoquijServiceWarningView wSoquijService = new SoquijServiceWarningView(response, context);
                        wSoquijService.ShowDialog();
                    }
                }
                // Returns true even when the warning dialog was shown.
                return true;
            }
        }
    }
}
