/*
 * Supplies a UserSessionPreviewControl as the default control for a user session model, with the
 * control bound to this view rather than to the model itself.
 */
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.UI.Extensions;

namespace OBVATO.Business.UI
{
    public class UserSessionPreviewView : BusinessObjectEditView
    {
        #region Constructors

        public UserSessionPreviewView(UserSessionModel userSession, Core.DataObjects.Context context = null, Core.UI.JCContainerManager containerManager = null)
            : base(userSession, context, containerManager)
        {

        }

        #endregion Constructors

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new UserSessionPreviewControl();
            // The control's bindings resolve against this view object, not the model.
            control.DataContext = this;
            return control;

        }
        protected UserSessionModel UserSession
        {
            get
            {
                // Casts Model on first use and caches the result; if Model is not a
                // UserSessionModel the cast yields null, so it is retried on every get.
                if (m_UserSession == null)
                {
                    m_UserSession = Model as UserSessionModel;
                }
                return m_UserSession;
            }
        }

        private UserSessionModel m_UserSession;       
    }
}
