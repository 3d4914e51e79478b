using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Web.CoreContext
{
    /// <summary>
    /// Module holding the settings of the web screens: the colour theme of each user and the
    /// themes the firm offers besides the built-in ones.
    /// </summary>
    public class WebModule : Module
    {
        public const string c_ModuleName = "Web";
        private const string c_SettingVersion = WebSettings1_0.c_version;
        private const string c_SettingKey = "";
        private const string c_WebModuleInstanceName = "WebModuleInstance";

        public WebModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public WebModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        /// <summary>
        /// The module of the context (the current one when null), created and kept in the context
        /// on first use; null when there is no context or the module cannot be initialised.
        /// </summary>
        public static WebModule GetWebModule(Context coreContext)
        {
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            if (coreContext == null)
                return null;

            WebModule module = coreContext[c_WebModuleInstanceName] as WebModule;
            if (module == null)
            {
                module = new WebModule(coreContext);
                if (module.Initialize())
                    coreContext[c_WebModuleInstanceName] = module;
                else
                    module = null;
            }
            return module;
        }

        /// <summary>
        /// The identifier of the theme the current user chose; setting it stores it at once.
        /// </summary>
        public object UISelectedTheme
        {
            get
            {
                Setting setting = Settings.GetSetting(WebSettings1_0.c_UISelectedTheme);
                return setting != null ? setting.Value.CastTo<string>() : null;
            }
            set
            {
                Settings.SetSettingValue(WebSettings1_0.c_UISelectedTheme, value);
            }
        }

        /// <summary>
        /// The themes the firm adds to the built-in ones; null when it adds none.
        /// </summary>
        public List<UITheme> GetUIThemes()
        {
            Setting setting = Settings.GetSetting(WebSettings1_0.c_UIThemes);
            string json = setting != null ? setting.Value.CastTo<string>() : null;
            if (string.IsNullOrWhiteSpace(json))
                return null;

            return JsonConvert.DeserializeObject<List<UITheme>>(json);
        }
    }
}
