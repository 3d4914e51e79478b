using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.CAIJ
{
    /// <summary>
    /// Version 1.0 of the CAIJ module settings: the addresses of the CAIJ web services, the key the
    /// firm received from CAIJ and the service version the program supports. No address is set by
    /// default: the firm's configuration names them.
    /// </summary>
    public class CAIJSettings1_0 : CAIJSettings, ISettingsHandler
    {
        public const string c_version = "1.0";
        public const string c_ServiceURL = "CAIJServiceURL";
        public const string c_ArticleURL = "CAIJArticleURL";
        public const string c_AvailaibleLawURL = "CAIJAvailaibleLawURL";
        public const string c_OrganismId = "CAIJOrganismId";
        public const string c_ServiceNameSpace = "CAIJServiceNameSpace";
        public const string c_SupportedCAIBrataBex = "CAIJSupportedCAIBrataBex";

        public CAIJSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_ServiceURL, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_ArticleURL, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_AvailaibleLawURL, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_OrganismId, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_ServiceNameSpace, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_SupportedCAIBrataBex, typeof(string), false, SettingScope.Application, null));
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            return module.Name.Equals(CAIJModule.c_ModuleName) && settingsVersion.ToString().Equals(c_version);
        }
    }
}
