/*
 * Holds one user's Consigno login settings as bindable properties, in two sets: the regular set
 * and the Notaire set. Each set has a login-as-user flag, a username and a password. LoadSettings
 * reads each value from the module for UserLoginId, and SaveSettings writes each one back, so the
 * id must be set before either call. With no module or a zero id, both calls do nothing. Setters
 * raise change notifications only when the value differs.
 */
using OBVATO.Consigno;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class ConsignoUserSettingsModel : JCBaseModel
    {
        private bool m_LoginAsUser;
        private string m_Username;
        private string m_Password;
        private bool m_NotaireLoginAsUser;
        private string m_NotaireUsername;
        private string m_NotairePassword;

        /// <summary>
        /// Module that reads and stores the per-user values; it may be null.
        /// </summary>
        private ConsignoModule m_Module;

        public ConsignoUserSettingsModel(int userLoginId, ConsignoModule consignoModule)
        {
            m_Module = consignoModule;
            // The id has a public setter, and changing it does not reload anything; call
            // LoadSettings again to fetch the new user's values.
            UserLoginId = userLoginId;
        }
        public void LoadSettings()
        {
            // Zero is treated as no user, so an unset id skips the module entirely.
            if (m_Module != null && UserLoginId != 0)
            {
                // Going through the setters notifies bound views of each value that changed.
                LoginAsUser = m_Module.GetLoginAsUser(UserLoginId);
                Username = m_Module.GetUsername(UserLoginId);
                Password = m_Module.GetPassword(UserLoginId);
                NotaireLoginAsUser = m_Module.GetNotaireLoginAsUser(UserLoginId);
                NotaireUsername = m_Module.GetNotaireUsername(UserLoginId);
                NotairePassword = m_Module.GetNotairePassword(UserLoginId);
            }
        }

        public void SaveSettings()
        {
            if (m_Module != null && UserLoginId != 0)
            {
                // Every value is written back, including ones left unchanged since loading.
                m_Module.SetLoginAsUser(LoginAsUser, UserLoginId);
                m_Module.SetUsername(Username, UserLoginId);
                m_Module.SetPassword(Password, UserLoginId);
                m_Module.SetNotaireLoginAsUser(NotaireLoginAsUser, UserLoginId);
                m_Module.SetNotaireUsername(NotaireUsername, UserLoginId);
                m_Module.SetNotairePassword(NotairePassword, UserLoginId);
            }
        }

        /// <summary>
        /// Auto-property with no change notification, unlike the settings below.
        /// </summary>
        public int UserLoginId { get; set; }

        public bool LoginAsUser
        {
            get
            {
                return m_LoginAsUser;
            }
            set
            {
                if (m_LoginAsUser != value)
                {
                    m_LoginAsUser = value;
                    NotifyPropertyChanged("LoginAsUser");
                }
            }
        }

        public string Username
        {
            get
            {
                return m_Username;
            }
            set
            {
                // Strings are compared by value, so assigning the same text again fires no
                // notification; every other setter here works the same way.
                if (m_Username != value)
                {
                    m_Username = value;
                    NotifyPropertyChanged("Username");
                }
            }
        }

        public string Password
        {
            get
            {
                return m_Password;
            }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        public bool NotaireLoginAsUser
        {
            get
            {
                return m_NotaireLoginAsUser;
            }
            set
            {
                if (m_NotaireLoginAsUser != value)
                {
                    m_NotaireLoginAsUser = value;
                    NotifyPropertyChanged("NotaireLoginAsUser");
                }
            }
        }

        public string NotaireUsername
        {
            get
            {
                return m_NotaireUsername;
            }
            set
            {
                if (m_NotaireUsername != value)
                {
                    m_NotaireUsername = value;
                    NotifyPropertyChanged("NotaireUsername");
                }
            }
        }

        public string NotairePassword
        {
            get
            {
                return m_NotairePassword;
            }
            set
            {
                if (m_NotairePassword != value)
                {
                    m_NotairePassword = value;
                    NotifyPropertyChanged("NotairePassword");
                }
            }
        }
    }
}
