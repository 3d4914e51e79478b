using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core
{
    /// <summary>
    /// Module holding the settings of the courthouse schedules web service
    /// (CourthouseSchedulesWebAccess_1_0Client): its address and the key the service asks with each
    /// request. Reached once per context, as the other modules are.
    /// </summary>
    public class CourthouseSchedModule : Module
    {
        #region Consts

        public const string c_ModuleName = "CourthouseSched";

        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";  // default as not encrypted
        private const string c_ModuleInstanceName = "CourthouseSchedModuleInstance";

        #endregion

        #region Lifetime

        public CourthouseSchedModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public CourthouseSchedModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        #endregion

        #region Singleton model

        /// <summary>
        /// With a null context the current context is used; returns null when there is none, or
        /// when a new module fails to initialize.
        /// </summary>
        public static CourthouseSchedModule GetCourthouseSchedModule(Context context)
        {
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;

            if (context == null)
                return null;

            CourthouseSchedModule module = context[c_ModuleInstanceName] as CourthouseSchedModule;
            if (module == null)
            {
                module = new CourthouseSchedModule(context);
                // Only a module that initialized is kept in the context, so a failed attempt is
                // tried again on the next call.
                if (module.Initialize())
                    context[c_ModuleInstanceName] = module;
                else
                    module = null;
            }
            return module;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The address of the courthouse schedules service (empty until it is set).
        /// </summary>
        public string ServiceURL
        {
            get { return Settings.GetSetting(CourthouseSchedSettings1_0.c_ServiceURL).Value as string; }
            set
            {
                Settings.GetSetting(CourthouseSchedSettings1_0.c_ServiceURL).Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// The key the service asks with each request (empty until it is set).
        /// </summary>
        public string ServiceKey
        {
            get { return Settings.GetSetting(CourthouseSchedSettings1_0.c_ServiceKey).Value as string; }
            set
            {
                Settings.GetSetting(CourthouseSchedSettings1_0.c_ServiceKey).Value = value;
                Settings.SaveSettings();
            }
        }

        #endregion
    }

    #region Settings

    public class CourthouseSchedSettings : Settings
    {
        public CourthouseSchedSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }

    /// <summary>
    /// Settings version 1.0: the service address and key, application-scoped, empty by default.
    /// </summary>
    public class CourthouseSchedSettings1_0 : CourthouseSchedSettings, ISettingsHandler
    {
        public const string c_version = "1.0";
        public const string c_ServiceURL = "CourthouseSchedServiceURL";
        public const string c_ServiceKey = "CourthouseSchedServiceKey";

        public CourthouseSchedSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_ServiceURL, typeof(string), false, SettingScope.Application, string.Empty));
            AddSettingDefinition(new SettingDefinition(c_ServiceKey, typeof(string), false, SettingScope.Application, string.Empty));
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            return module.Name.Equals(CourthouseSchedModule.c_ModuleName) && settingsVersion.ToString().Equals(c_version);
        }
    }

    #endregion
}
