using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Represents a central place to store privete settings related to Web APIs
    /// </summary>
    public class WebSettings : UISettings, IRegister
    {
        /// <summary>
        /// The registered name; saved JSON must carry it to be rebuilt as this type.
        /// </summary>
        public const string c_Name = "WebSettings";
        private string m_JsonValue;

        public WebSettings() : base(c_Name)
        {
        }

        /// <summary>
        /// Gets or sets a json string value that can be used to store the data model for a web UI
        /// </summary>
        public string JsonValue
        {
            // The string is stored as given and is not parsed or checked here.
            get { return m_JsonValue; }
            set
            {
                if (m_JsonValue != value)
                {
                    m_JsonValue = value;
                    NotifyPropertyChanged("JsonValue");
                }
            }
        }


        /// <summary>
        /// Registration throws if this name is already registered.
        /// </summary>
        public void Register()
        {
            Singleton<UISettingCreators>.Instance.Register(c_Name, () => new WebSettings());
        }
    }
}
