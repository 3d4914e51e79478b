using System;
using System.IO;
using System.ServiceModel;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.WCF;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Jaltetro.Common
{
    /// <summary>
    /// The JaltetroWallModule is a Module that is used to manage the Jaltetro Wall
    /// datasets. 
    /// </summary>
    public class JaltetroWallModule : Module
    {
        private const string c_ModuleName = "JaltetroWall";
        private const string c_SettingVersion = JaltetroWallSettings1_0.c_version;
        private const string c_SettingKey = "";
        private const string c_JaltetroWallModuleInstanceName = "JaltetroWallModuleInstance";

        /// <summary>
        /// Constructor - Creates a JaltetroWallModule
        /// </summary>
        public JaltetroWallModule(Module module) : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public JaltetroWallModule(Context context) : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {        
        }

        /// <summary>
        /// This helper function gets the JaltetroWallModule instance from the OBVATO Core. 
        /// This function should be used instead of calling the Context.GetModule() function.
        /// </summary>
        /// <param name="coreContext">OBVATO.Core.DataObjects.Context</param>
        public static JaltetroWallModule GetJaltetroWallModule(Context coreContext)
        {
            // A null context falls back to the current context, and a null result from that still
            // returns null rather than throwing.
            if (coreContext == null) { coreContext = Singleton<OBVATO.Core.DataObjects.Contexts>.Instance.CurrentContext; }

            if (coreContext != null)
            {
                // The module is cached on the context under a fixed name, so later calls with the
                // same context get the same instance.
                JaltetroWallModule module = coreContext[c_JaltetroWallModuleInstanceName] as JaltetroWallModule;
                if (module == null)
                {
                    // On a cache miss a new module is created and cached, or null is returned if
                    // its initialization fails.
                    module = CreateJaltetroWallModule(coreContext);
                }
                return module;
            }
            return null;
        }

        /// <summary>
        /// This replaces any cached instance; passing null clears the cache so the next get
        /// rebuilds the module.
        /// </summary>
        public static void SetJaltetroWallModule(Context coreContext, JaltetroWallModule module)
        {
            coreContext[c_JaltetroWallModuleInstanceName] = module;
        }

        public static JaltetroWallModule CreateJaltetroWallModule(Context coreContext)
        {
            JaltetroWallModule module = new JaltetroWallModule(coreContext);
            // Only a module that initialized is stored, so a failed attempt is retried on the next
            // lookup.
            if (module.Initialize())
            {
                coreContext[c_JaltetroWallModuleInstanceName] = module;
            }
            else
            {
                module = null;
            }
            return module;
        }

        /// <summary>
        /// Gets the group that is allowed through the wall.
        /// </summary>
        public string GetLockGroup()
        {
            string lck = null;
            // Returns null when the setting is undefined or its value is not a string.
            Setting st = this.Settings.GetSetting("JaltetroWallLockGroup");
            if (st != null)
            {
                lck = st.Value as string;
            }
            return lck;
        }

        /// <summary>
        /// Sets the group that is allowed through the wall.
        /// </summary>
        public bool SetLockGroup(string groupKey)
        {
            bool rv = false;

            // If the setting is not defined, nothing is saved and false is returned; otherwise the
            // result is whatever SaveSettings reports.
            Setting st = this.Settings.GetSetting("JaltetroWallLockGroup");
            if (st != null)
            {
                st.Value = groupKey;
                rv = this.Settings.SaveSettings();
            }

            return rv;
        }

        /// <summary>
        /// Gets the restricted path behind the wall.
        /// </summary>
        public string GetLockPath()
        {
            string lck = null;
            Setting st = this.Settings.GetSetting("JaltetroWallLockPath");
            if (st != null)
            {
                lck = st.Value as string;
            }

            // String is still null/empty, default behavior to JCDocument's parent folder + \\JcRestricted
            if (String.IsNullOrEmpty(lck))
            {
                OBVATO.Core.CoreModule coreModule = OBVATO.Core.CoreModule.GetCoreModule(this.Context);
                String jcDocPath = coreModule.GetJCDocumentPath();
                // Parent is null when the documents path is a root, which makes the next line
                // throw.
                DirectoryInfo jcDocDir = new DirectoryInfo(jcDocPath).Parent;
                lck = Path.Combine(jcDocDir.FullName, "JcRestricted");
            }

            return lck;
        }

        /// <summary>
        /// Sets the restricted path behind the wall.
        /// </summary>
        public bool SetLockPath(string pathKey)
        {
            bool rv = false;

            // Same rule as SetLockGroup: a missing definition gives false and saves nothing, and
            // an empty value brings back the default path.
            Setting st = this.Settings.GetSetting("JaltetroWallLockPath");
            if (st != null)
            {
                st.Value = pathKey;
                rv = this.Settings.SaveSettings();
            }

            return rv;
        }

        /// <summary>
        /// The logger is created on first use and then reused.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Jaltetro.Common.JaltetroWallModule");

                return m_logger;
            }
        }

        private Logger m_logger;
    }
}
