using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.CAIJ
{
    /// <summary>
    /// Module holding the settings of the CAIJ legislation services (BTCAIJ reads them).
    /// </summary>
    public class CAIJModule : Module
    {
        public const string c_ModuleName = "CAIJ";
        private const string c_SettingVersion = CAIJSettings1_0.c_version;
        private const string c_SettingKey = "";

        public CAIJModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public CAIJModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        /// <summary>
        /// Address of the version service that lists the CAIJ services and their addresses.
        /// </summary>
        public string ServiceURL
        {
            get { return GetValue(CAIJSettings1_0.c_ServiceURL); }
        }

        /// <summary>
        /// Address of the article service; BTCAIJ.InitialiseCaijService updates it from the version
        /// service.
        /// </summary>
        public string ArticleURL
        {
            get { return GetValue(CAIJSettings1_0.c_ArticleURL); }
            set { SetValue(CAIJSettings1_0.c_ArticleURL, value); }
        }

        /// <summary>
        /// Address of the service listing the available laws.
        /// </summary>
        public string AvailaibleLawURL
        {
            get { return GetValue(CAIJSettings1_0.c_AvailaibleLawURL); }
        }

        /// <summary>
        /// Key given by CAIJ to the firm, sent with every call.
        /// </summary>
        public string OrganismId
        {
            get { return GetValue(CAIJSettings1_0.c_OrganismId); }
        }

        public string CAIJServiceNameSpace
        {
            get { return GetValue(CAIJSettings1_0.c_ServiceNameSpace); }
        }

        /// <summary>
        /// Service version the program supports ("2.1"...); newer service versions are accepted.
        /// </summary>
        public string SupportedCAIBrataBex
        {
            get { return GetValue(CAIJSettings1_0.c_SupportedCAIBrataBex); }
        }

        private string GetValue(string name)
        {
            Setting setting = Settings.GetSetting(name);
            return setting != null ? setting.Value.CastTo<string>() : null;
        }

        private void SetValue(string name, string value)
        {
            Setting setting = Settings.GetSetting(name);
            if (setting != null)
            {
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
    }
}
