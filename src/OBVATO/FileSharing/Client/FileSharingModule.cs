/*
 * Keeps a per-Context file-sharing module that reads and writes its settings: service and web
 * addresses, a dev-mode switch, expiration-notice days and benchmark values. GetModule looks the
 * instance up in the context under a fixed key and falls back to CreateModule, which runs
 * Initialize and caches the module only when that succeeds. Initialize registers a
 * "SharingExpiration" event hook when none exists and the context may write admin settings.
 * Setters change one setting and return the result of SaveSettings. The URL getters fall back to
 * dev or production constants, chosen by IsDevMode, when the stored value is null.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.FileSharing.Client
{
    public class FileSharingModule : Module, IEditableModule
    {
        #region Constants
        private const string c_ModuleName = "FileSharing";
        /// <summary>
        /// Parsed into a Version for the base constructor; it equals
        /// FileSharingSettings1_1.c_version, the settings set that adds the benchmark and
        /// notify-days definitions on top of 1.0's.
        /// </summary>
        private const string c_SettingVersion = "1.1";
        private const string c_SettingKey = "";
        /// <summary>
        /// Key under which the instance is cached in the Context indexer; GetModule, SetModule and
        /// CreateModule all use it.
        /// </summary>
        private const string c_ModuleInstanceName = "FileSharingModuleInstance";
        /// <summary>
        /// These dev/prod pairs are selected by IsDevMode: its setter stores a service constant,
        /// and the URL getters use them as fallbacks when the stored value is null.
        /// </summary>
        public const string c_FileSharingServiceURLDev = "https://dev.api.sharingportal.example/FileSharing/FileSharing.svc";
        public const string c_FileSharingServiceURLProd = "https://api.sharinghost.example/app/FileSharing/FileSharing.svc";
        public const string c_FileSharingWebURLDev = "http://dev.app.sharingportal.example";
        public const string c_FileSharingWebURLProd = "https://portal.sharinghost.example/";        
        #endregion


        public FileSharingModule(Module module)
            : base(module, c_ModuleName, new Version(FileSharingModule.c_SettingVersion), FileSharingModule.c_SettingKey)
        {

        }

        public FileSharingModule(Context context)
            : base(context, c_ModuleName, new Version(FileSharingModule.c_SettingVersion), FileSharingModule.c_SettingKey)
        {

        }

        public override bool Initialize()
        {
            // The hook is defined only when none exists yet and the caller has write access to
            // admin settings; without that access initialization goes on without it. The base call
            // runs in every case, and its result decides whether CreateModule caches the module.
            EventHookDef hook = BTEventHookDef.GetFromEventName("SharingExpiration",this.Context);
            if (hook == null && Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.AdminSettingsFeature, BTFeaturePermission.Actions.Write, this.Context))
            {
                DefineHook("SharingExpiration");
            }
            return base.Initialize();
        }

        public static FileSharingModule GetModule(Context coreContext)
        {
            // A null context falls back to the current one; if that is also null, the method
            // returns null instead of creating a module.
            if (coreContext == null)
                coreContext = OBVATO.Utilities.Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                FileSharingModule module = coreContext[c_ModuleInstanceName] as FileSharingModule;
                if (module == null)
                {
                    // On a cache miss a new module is built and initialized; this can still yield
                    // null when Initialize fails, and nothing is cached then, so the next call
                    // tries again.
                    module = FileSharingModule.CreateModule(coreContext);
                }
                return module;
            }
            else
                return null;
        }

        /// <summary>
        /// Replaces the cached instance directly, without running Initialize on it.
        /// </summary>
        public static void SetModule(Context coreContext, FileSharingModule module)
        {
            coreContext[c_ModuleInstanceName] = module;
        }

        public static FileSharingModule CreateModule(Context coreContext)
        {
            FileSharingModule module = new FileSharingModule(coreContext);
            if (module.Initialize())
            {
                coreContext[c_ModuleInstanceName] = module;
            }
            else
                module = null;
            return module;
        }

        public bool IsDevMode
        {
            get 
            {
                // An unset or null value reads as false through the nullable cast.
                return this.Settings.GetSetting(FileSharingSettings1_0.c_IsDevMode).Value.CastTo<bool?>() ?? false;
            }
            set 
            {
                this.Settings.GetSetting(FileSharingSettings1_0.c_IsDevMode).Value = value;
                // Switching mode also overwrites the service URL with the matching constant,
                // replacing any custom value stored through SetFileSharingServiceURL; the web URL
                // is left as it is. Both changes are persisted by the single SaveSettings call.
                if (value == true)
                    this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingServiceURL).Value = FileSharingModule.c_FileSharingServiceURLDev;
                else
                    this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingServiceURL).Value = FileSharingModule.c_FileSharingServiceURLProd;
                
                this.Settings.SaveSettings();
            }
        }

        public string GetFileSharingServiceURL()
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingServiceURL);
            // A missing definition gives an empty string; a defined but null value falls back by
            // mode, e.g. null with IsDevMode true returns the dev service constant.
            if (setting != null)
                return setting.Value as string ??
                    (this.IsDevMode ? FileSharingModule.c_FileSharingServiceURLDev : FileSharingModule.c_FileSharingServiceURLProd);
            return string.Empty;
        }

        /// <summary>
        /// Returns false without saving when the setting is not defined; otherwise returns what
        /// SaveSettings reports.
        /// </summary>
        public bool SetFileSharingServiceURL(string url)
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingServiceURL);
            if (setting != null)
            {
                setting.Value = url;
                return this.Settings.SaveSettings();
            }
            return false;
        }

        public int GetFileSharingExpirationNotifyDays()
        {
            // The fallback of 10 matches the default in the 1.1 setting definition and is used
            // only when the setting is not defined at all.
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_1.c_FileSharingExpirationNotifyDays);
            if (setting != null)
                return (int)setting.Value;
            return 10;
        }

        public string GetFileSharingWebURL()
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingWebURL);
            if (setting != null) 
                return setting.Value as string ??
                    (this.IsDevMode ? FileSharingModule.c_FileSharingWebURLDev : FileSharingModule.c_FileSharingWebURLProd);
            return string.Empty;
        }

        public bool SetFileSharingWebURL(string url)
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_0.c_FileSharingWebURL);
            if (setting != null)
            {
                setting.Value = url;
                return this.Settings.SaveSettings();
            }
            return false;
        }

        public string GetBenchmarkSharingServiceURL()
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_1.c_BenchmarkSharingServiceURL);
            // Unlike the file-sharing URLs there is no mode-dependent fallback: a null value and a
            // missing setting both give an empty string.
            if (setting != null)
                return setting.Value as string ?? string.Empty;
            return string.Empty;
        }

        public bool SetBenchmarkSharingServiceURL(string url)
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_1.c_BenchmarkSharingServiceURL);
            if (setting != null)
            {
                setting.Value = url;
                return this.Settings.SaveSettings();
            }
            return false;
        }

        public OBVATO.Core.MetaData.BenchmarkURLValues GetBenchmarkAPIURLValues()
        {
            Setting setting = this.Settings.GetSetting(FileSharingSettings1_1.c_BenchmarkSharingServiceURLValues);
            // Always returns an object: a new BenchmarkURLValues when the setting is missing, null
            // or holds another type.
            if (setting != null)
                return setting.Value as OBVATO.Core.MetaData.BenchmarkURLValues ?? new OBVATO.Core.MetaData.BenchmarkURLValues();
            return new OBVATO.Core.MetaData.BenchmarkURLValues();
       }

        /// <summary>
        /// Saves a new, non-deleted hook for the event name with a fresh HookDefs; Initialize calls
        /// this only after finding no existing hook.
        /// </summary>
        private void DefineHook(string eventName)
        {
            EventHookDef hook = new EventHookDef(this.Context);
            hook.EventName = eventName;
            hook.HookDefinitions = new HookDefs();
            hook.IsDeleted = false;
            hook.Save();
        }


    }
}
