using System;
using System.Linq;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Validate;

namespace OBVATO.Core
{
    /// <summary>
    /// Implements a module instance for JURIS.
    /// </summary>
    public class JurisMandatModule : Module, IEditableModule
    {
        #region const strings

        /// <summary>
        /// Must match the module name that JurisMandatSettings1_0.CanHandle expects.
        /// </summary>
        private const string c_ModuleName = "JurisMandat";
        /// <summary>
        /// Settings version "1.0"; a handler is chosen by comparing this string.
        /// </summary>
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";

        private const string c_JurisMandatModuleInstanceName = "JurisMandatModuleInstance";

        #endregion const strings

        #region member variables

        private Logger m_logger = null;

        #endregion member variables

        #region constructor

        public JurisMandatModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public JurisMandatModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        #endregion constructor

        #region public static methods

        /// <summary>
        /// Gets the JurisMandatModule from the specified context.
        /// </summary>
        /// <param name="context">The context where the JurisMandatModule.</param>
        /// <returns>Returns a JurisMandatModule instance.</returns>
        public static JurisMandatModule GetJurisMandatModule(Context context)
        {
            if (context == null)
            {
                context = Singleton<Contexts>.Instance.CurrentContext;
            }

            // if context is still null, it means there is no current context, thus we cannot
            // get the JurisMandatModule from the context anyway.
            if (context != null)
            {
                // The module is cached in the context under a fixed key, so each context holds at
                // most one instance.
                JurisMandatModule module = context[c_JurisMandatModuleInstanceName] as JurisMandatModule;
                if (module == null)
                {
                    // On a cache miss the module is built and cached; the result is null if
                    // initialization fails.
                    module = CreateJurisMandatModule(context);
                }

                return module;
            }

            // Returned when no context is passed and there is no current context.
            return null;
        }

        public static void SetJurisMandatModule(Context context, JurisMandatModule module)
        {
            // Overwrites any cached instance; passing null clears it, so the next Get builds a new
            // one.
            context[c_JurisMandatModuleInstanceName] = module;
        }

        /// <summary>
        /// Creates a JurisMandatModule instance from the specified context.
        /// </summary>
        /// <param name="context">The context where the JurisMandatModule resides.</param>
        /// <returns>Returns a JurisMandatModule instance from the specified context.</returns>
        public static JurisMandatModule CreateJurisMandatModule(Context context)
        {
            JurisMandatModule module = new JurisMandatModule(context);

            // Only an initialized module is cached, so a failed attempt is retried on the next
            // call.
            if (module.Initialize())
            {
                context[c_JurisMandatModuleInstanceName] = module;
            }
            else
            {
                module = null;
            }

            return module;
        }

        #endregion public static methods

        #region properties

        /// <summary>
        /// Gets or sets the IsDevMode property for the module instance.
        /// </summary>
        public bool IsDevMode
        {
            // The key starts with a space and must match c_JurisMandatIsDevMode exactly. A missing
            // or non-bool value reads as false.
            get { return (this.Settings.GetSetting(" JurisMandatIsDevMode").Value).CastTo<bool?>() == true; }
            // Each set saves all settings at once.
            set { this.Settings.GetSetting(" JurisMandatIsDevMode").Value = value; this.Settings.SaveSettings(); }
        }

        public string GetPublicCreateUserLoginAccessName()
        {
            string accessName = "";
            Setting setting = this.Settings.GetSetting("PublicCreateUserLoginAccessName");
            if(setting != null) {
                // A missing setting gives "", while a setting whose value is not a string gives
                // null.
                accessName = setting.Value as string;
            }
            return (accessName);
        }

        public string GetPublicCreateUserLoginRoleLinkName()
        {
            string roleLinkName = "";
            Setting setting = this.Settings.GetSetting("PublicCreateUserLoginRoleLinkName");
            if (setting != null)
            {
                roleLinkName = setting.Value as string;
            }
            return (roleLinkName);
        }

        /// <summary>
        /// Gets the module logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // Created on first use and then kept.
                    m_logger = Logger.GetLogger("OBVATO.Core.JurisMandatModule");
                }

                return m_logger;
            }
        }

        #endregion properties
    }
}
