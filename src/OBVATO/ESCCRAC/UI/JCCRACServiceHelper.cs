/*
 * Creates the JCCRAC service object, either behind a spinner or directly, and turns service errors
 * into messages for the user. Both paths go through executeGetService, which shows any
 * construction exception in a message box and returns null instead of throwing.
 * ConvertGeneralException maps two known messages to localized text.
 */
using OBVATO.Business.UI;
using OBVATO.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.GED.UI;
using OBVATO.Core.Plugins;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Qualificator;
using OBVATO.Core.UI.Qualificator.Views;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using System;
using System.Threading.Tasks;

namespace OBVATO.ESCCRAC.UI
{
    public static class JCCRACServiceHelper
    {

        public static JCCRAC getService(Context context, JCContainerManager container )
        {
            JCCRAC service = null;

            JCProgressModel m_Progress = new JCProgressModel(new Core.Types.JCProgress());
            // The spinner is owned by the container's window; the as cast yields null when the
            // container is not a Window.
            m_Progress.ControlView = new JCSpinner() { SpinnerOwner = container.ContainerModel.Container as System.Windows.Window };
            m_Progress.Title = "Authentification au service";
            m_Progress.Progress.Description = BUIStrings.WaitingServices;
            // Start invokes this action, which runs executeGetService on a task and assigns its
            // result to service. The continuation ends the progress however the task finishes.
            m_Progress.OnStartAction = () =>
            {
                Task.Factory.StartNew<JCCRAC>(() => service = executeGetService(context)).ContinueWith(x =>
                {
                    m_Progress.End();
                });
            };
            m_Progress.Start();
            return service;
        }

        private static JCCRAC executeGetService(OBVATO.Core.DataObjects.Context context)
        {
            try
            { 
                return new JCCRAC(context, true, true);
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ConvertGeneralException(ex));
                return null;
            }
        }

        public static JCCRAC getServiceWithoutProgress(OBVATO.Core.DataObjects.Context context)
        {
            return executeGetService(context);
        }

        public static string ConvertGeneralException(Exception e)
        {
            // Matching is exact and case-sensitive; any other message, such as "Forbidden", is
            // returned unchanged.
            if (e.Message == "Unauthorized")
                return ESCCRACUIStrings.ErrorServiceUnauthorized;
            if (e.Message == "Not Found")
                return ESCCRACUIStrings.ErrorServiceNotFound;
            return e.Message;
        }

        /// <summary>
        /// Applies the same mapping to the Message of a JCCRACErrorMessage.
        /// </summary>
        public static string ConvertGeneralException(JCCRACErrorMessage msg)
        {
            if (msg.Message == "Unauthorized")
                return ESCCRACUIStrings.ErrorServiceUnauthorized;
            if (msg.Message == "Not Found")
                return ESCCRACUIStrings.ErrorServiceNotFound;
            return msg.Message;
        }
    }
}
