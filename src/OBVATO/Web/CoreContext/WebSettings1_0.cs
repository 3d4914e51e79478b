using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Web.CoreContext
{
    /// <summary>
    /// Version 1.0 of the web module settings, stored without encryption: the colour theme each
    /// user chose, and the themes the firm adds to the built-in ones (a JSON list of UITheme).
    /// </summary>
    public class WebSettings1_0 : Settings, ISettingsHandler
    {
        public const string c_version = "1.0";
        public const string c_UISelectedTheme = "WebUISelectedTheme";
        public const string c_UIThemes = "WebUIThemes";

        public WebSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_UISelectedTheme, typeof(string), false, SettingScope.User, "Default"));
            AddSettingDefinition(new SettingDefinition(c_UIThemes, typeof(string), false, SettingScope.Application, null));
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            return module.Name.Equals(WebModule.c_ModuleName) && settingsVersion.ToString().Equals(c_version);
        }
    }
}
