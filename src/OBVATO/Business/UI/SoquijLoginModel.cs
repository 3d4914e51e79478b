using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The sign-in of the current user to the SOQUIJ service for a matter: the user name and
    /// password start as the ones kept in the user's SOQUIJ settings; a successful login gives the
    /// address of the session (LoginSuccesfullURL), which the caller opens in the browser.
    /// </summary>
    public class SoquijLoginModel : JCBaseModel
    {
        private readonly Context m_Context;
        private readonly string m_MatterNumber;
        private string m_UserName;
        private string m_Password;
        private string m_LoginSuccesfullURL;

        public SoquijLoginModel(Context context, string matterNumber)
        {
            m_Context = context;
            m_MatterNumber = matterNumber;
            SOQUIJModule module = Module;
            if (module != null)
            {
                m_UserName = module.Username;
                m_Password = module.Password;
            }
        }

        private SOQUIJModule Module
        {
            get { return SOQUIJModule.GetSOQUIJModule(m_Context); }
        }

        public string MatterNumber
        {
            get { return m_MatterNumber; }
        }

        public string UserName
        {
            get { return m_UserName; }
            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get { return m_Password; }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// The address of the session opened by the last successful login; null until then.
        /// </summary>
        public string LoginSuccesfullURL
        {
            get { return m_LoginSuccesfullURL; }
            private set
            {
                if (m_LoginSuccesfullURL != value)
                {
                    m_LoginSuccesfullURL = value;
                    NotifyPropertyChanged("LoginSuccesfullURL");
                }
            }
        }

        /// <summary>
        /// Signs in with the user name and password; false when one of them is missing or the
        /// service refuses them (LoginSuccesfullURL then stays as it was).
        /// </summary>
        public bool LogInSoquij()
        {
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
                return false;

            string url = BTSoquij.LoginClient(m_Context, UserName, Password, m_MatterNumber);
            if (string.IsNullOrEmpty(url))
                return false;

            LoginSuccesfullURL = url;
            return true;
        }

        /// <summary>
        /// Keeps the user name and password in the current user's SOQUIJ settings, for the next
        /// logins.
        /// </summary>
        public void SaveCredentials()
        {
            SOQUIJModule module = Module;
            if (module != null)
            {
                module.Username = UserName;
                module.Password = Password;
            }
        }
    }
}
