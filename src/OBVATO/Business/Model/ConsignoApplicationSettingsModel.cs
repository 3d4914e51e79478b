/*
 * Holds editable copies of the Consigno module's application-level connection settings for a
 * bindable view: host name, key, secret, tenant id, the business-account flag and a second set of
 * Notaire host, key and secret. LoadSettings copies values from the module into the properties,
 * the user edits them through the properties, and SaveSettings writes them all back. Without a
 * module, both calls do nothing. Each setter raises a change notification only when the value
 * differs, so reloading identical values fires none. OriginalIsBusinessAccount keeps the flag as
 * loaded so callers can compare it with the edited one.
 */
using OBVATO.Consigno;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class ConsignoApplicationSettingsModel : JCBaseModel
    {
        private string m_APIHostName;
        private string m_APIKey;
        private bool m_IsBusinessAccount;
        /// <summary>
        /// This is a public field rather than a property, so assigning it raises no change
        /// notification. In the shown code it is set only by LoadSettings, and SaveSettings never
        /// writes it.
        /// </summary>
        public bool OriginalIsBusinessAccount;
        private string m_APISecret;
        private string m_TenantId;
        private string m_NotaireAPIHostName;
        private string m_NotaireAPIKey;
        private string m_NotaireAPISecret;

        /// <summary>
        /// The module passed to the constructor; it may be null, in which case loading and saving
        /// are skipped.
        /// </summary>
        private ConsignoModule m_Module;

        public ConsignoApplicationSettingsModel(ConsignoModule consignoModule)
        {
            m_Module = consignoModule;
        }
        /// <summary>
        /// Values go through the property setters rather than the fields, so bound views are
        /// notified of every value that changed since the last load.
        /// </summary>
        public void LoadSettings()
        {
            if (m_Module != null)
            {
                APIHostName = m_Module.APIHostName;
                APIKey = m_Module.APIKey;
                APISecret = m_Module.APISecret;
                TenantId = m_Module.TenantId;
                IsBusinessAccount = m_Module.IsBusinessAccount;
                // Captured after IsBusinessAccount is assigned, so it holds the value just read
                // from the module.
                OriginalIsBusinessAccount = IsBusinessAccount;
                NotaireAPIHostName = m_Module.NotaireAPIHostName;
                NotaireAPIKey = m_Module.NotaireAPIKey;
                NotaireAPISecret = m_Module.NotaireAPISecret;
            }
        }

        /// <summary>
        /// Copies every property to the module, including unchanged ones. OriginalIsBusinessAccount
        /// is not refreshed here, so after a save it still holds the value from the last load.
        /// </summary>
        public void SaveSettings()
        {
            if (m_Module != null)
            {
                m_Module.APIHostName = APIHostName;
                m_Module.APIKey = APIKey;
                m_Module.APISecret = APISecret;
                m_Module.TenantId = TenantId;
                m_Module.IsBusinessAccount = IsBusinessAccount;
                m_Module.NotaireAPIHostName = NotaireAPIHostName;
                m_Module.NotaireAPIKey = NotaireAPIKey;
                m_Module.NotaireAPISecret = NotaireAPISecret;
            }
        }

        public string APIHostName
        {
            get
            {
                return m_APIHostName;
            }
            set
            {
                // Strings are compared by value; the same check in every setter below keeps
                // redundant notifications from firing.
                if (m_APIHostName != value)
                {
                    m_APIHostName = value;
                    NotifyPropertyChanged("APIHostName");
                }
            }
        }
        public string APIKey
        {
            get
            {
                return m_APIKey;
            }
            set
            {
                if (m_APIKey != value)
                {
                    m_APIKey = value;
                    NotifyPropertyChanged("APIKey");
                }
            }
        }
        public bool IsBusinessAccount
        {
            get
            {
                return m_IsBusinessAccount;
            }
            set
            {
                if (m_IsBusinessAccount != value)
                {
                    m_IsBusinessAccount = value;
                    NotifyPropertyChanged("IsBusinessAccount");
                }
            }
        }
        public string APISecret
        {
            get
            {
                return m_APISecret;
            }
            set
            {
                if (m_APISecret != value)
                {
                    m_APISecret = value;
                    NotifyPropertyChanged("APISecret");
                }
            }
        }

        public string TenantId
        {
            get
            {
                return m_TenantId;
            }
            set
            {
                if (m_TenantId != value)
                {
                    m_TenantId = value;
                    NotifyPropertyChanged("TenantId");
                }
            }
        }

        public string NotaireAPIHostName
        {
            get
            {
                return m_NotaireAPIHostName;
            }
            set
            {
                if (m_NotaireAPIHostName != value)
                {
                    m_NotaireAPIHostName = value;
                    NotifyPropertyChanged("NotaireAPIHostName");
                }
            }
        }

        public string NotaireAPIKey
        {
            get
            {
                return m_NotaireAPIKey;
            }
            set
            {
                if (m_NotaireAPIKey != value)
                {
                    m_NotaireAPIKey = value;
                    NotifyPropertyChanged("NotaireAPIKey");
                }
            }
        }

        public string NotaireAPISecret
        {
            get
            {
                return m_NotaireAPISecret;
            }
            set
            {
                if (m_NotaireAPISecret != value)
                {
                    m_NotaireAPISecret = value;
                    NotifyPropertyChanged("NotaireAPISecret");
                }
            }
        }
    }
}
