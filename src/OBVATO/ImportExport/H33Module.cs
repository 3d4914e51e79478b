using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities.Logging;

using OBVATO.Core;
using OBVATO.Core.Security;
using OBVATO.Core.Retrieval;
using OBVATO.Core.Repository;
using OBVATO.Core.Filter;
using OBVATO.Core.Startup;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Processing;
using OBVATO.Core.Services;
using OBVATO.Utilities;

using OBVATO.Core.DataObjects;


namespace OBVATO.ImportExport
{
	/// <summary>
	/// Module that holds the H33 service settings: whether it is enabled, the user, the secret and
	/// the host.
	/// </summary>
	public class H33Module : Module
	{
		//module name
		public const string c_ModuleName = "H33";

		//setting version
		private const string c_SettingVersion = "1.0";

		//setting key
		private const string c_SettingKey = "SETTINGS_KEY_PLACEHOLDER";

		//instance named object
		private const string c_H33ModuleInstanceName = "H33ModuleInstance";

		//logger for this class
		private Logger m_logger;

        public H33Module(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {

        }

        public H33Module(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {

        }

        /// <summary>
        /// Gets the H33 module instance from context.
        /// </summary>
        /// <param name="coreContext"></param>
        public static H33Module GetH33Module(Context coreContext)
        {
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                H33Module module = coreContext[c_H33ModuleInstanceName] as H33Module;
                if (module == null)
                    module = CreateH33Module(coreContext);
                return module;
            }
            return null;
        }

        /// <summary>
        /// Sets a new H33 module instance to the context.
        /// This is called by the module only. Every caller must
        /// get the module.
        /// </summary>
        /// <param name="coreContext">The context.</param>
        /// <param name="module">The H33 module.</param>
        public static void SetH33Module(Context coreContext, H33Module module)
        {
            coreContext[c_H33ModuleInstanceName] = module;
        }

        /// <summary>
        /// Creates a new H33 module instance on
        /// the specified context.
        /// </summary>
        /// <param name="coreContext"></param>
        public static H33Module CreateH33Module(Context coreContext)
        {
            H33Module module = new H33Module(coreContext);
            // The module is only cached after a successful Initialize, so a failed start is
            // retried on the next call.
            if (module.Initialize())
                coreContext[c_H33ModuleInstanceName] = module;
            else
                module = null;
            return module;
        }

        /// <summary>
        /// Intializes the module.
        /// </summary>
        /// <returns>
        /// True, if intialization went succesfull, otherwise false.
        /// </returns>
        public override bool Initialize()
        {
            bool res = base.Initialize();
            return res;
        }

		public bool GetIsEnabled()
		{
			// A missing setting, or one whose value is not a bool, counts as disabled.
			bool? h33IsEnabled = false;
			Setting h33IsEnabledSetting = Settings.GetSetting(H33Settings1_0.c_H33IsEnabled);
			if (h33IsEnabledSetting != null)
				h33IsEnabled = h33IsEnabledSetting.Value as bool?;
			return h33IsEnabled.GetValueOrDefault();
		}

		/// <summary>
		/// Each of these getters returns an empty string when the setting is missing. They return
		/// null when the stored value is not a string.
		/// </summary>
		public string GetUser()
		{
			Setting h33IsUserSetting = Settings.GetSetting(H33Settings1_0.c_H33User);
			if (h33IsUserSetting != null)
				return h33IsUserSetting.Value as string;
			return "";
		}

		public string GetSecret()
		{
			Setting h33IsEnabledSetting = Settings.GetSetting(H33Settings1_0.c_H33Secret);
			if (h33IsEnabledSetting != null)
				return h33IsEnabledSetting.Value as string;
			return "";
		}

		public string GetHost()
		{
			Setting h33IsEnabledSetting = Settings.GetSetting(H33Settings1_0.c_H33Host);
			if (h33IsEnabledSetting != null)
				return h33IsEnabledSetting.Value as string;
			return "";
		}

		private Logger Log
	    {
	        get
	        {
	            if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.H33Module");
	            return m_logger;
	        }
	    }
	}
}
