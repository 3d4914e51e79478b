/*
 * Provides the licensing management module, a Module subclass that exposes the licensing and login
 * service URLs stored in its settings, plus a lazily created logger. GetLicensingModule is the
 * entry point: it returns a cached module per context and, when needed, builds and initializes one
 * through the private context constructor. The settings key passed to the base constructor comes
 * from GetSettingsKey. That method hashes a constant together with the assembly name and GUID,
 * then maps the hash to characters read from the embedded resource table via ComputeKey.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Utilities.Helpers;
using OBVATO.Licensing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Licensing;
using OBVATO.Utilities.Logging;
using Module = OBVATO.Core.DataObjects.Module;

namespace OBVATO.Licensing
{
    public class LicensingMngtModule : Module
    {
        public static LicensingMngtModule GetLicensingModule(Context coreContext)
        {
            // The cache key combines this type, the module name and the context, so modules are
            // cached separately per context.
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(LicensingMngtModule), c_ModuleName, coreContext, "");
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, c_CacheSlidingTimeout,
                () => CreateLicensingModule(coreContext));
        }

        /// <summary>
        /// Runs base initialization only while the module is not yet initialized and then reports
        /// IsInitialized, so a repeated call returns the same outcome without initializing again.
        /// </summary>
        public override bool Initialize()
        {
            bool result;
            if (!IsInitialized)
                result = base.Initialize();

            return IsInitialized;
        }

        public string LicensingMgntSvcUrl
        {
            get
            {
                // Reads the setting with both scope arguments 0, and a missing setting or null
                // value gives null. The setter writes and saves only when the setting exists;
                // otherwise the assignment is silently dropped.
                Setting setting = Settings.GetSetting(LicensingMngtSettings1_0.c_LicensingMgntSvcUrl, 0, 0);
                if (setting != null && setting.Value != null) return (string)setting.Value;
                return null;
            }
            set
            {
                Setting setting = Settings.GetSetting(LicensingMngtSettings1_0.c_LicensingMgntSvcUrl, 0, 0);
                if (setting != null)
                {
                    setting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }

        public string LogingMgntSvcUrl
        {
            get
            {
                // Same read and write pattern as LicensingMgntSvcUrl, applied to the login service
                // setting.
                Setting setting = Settings.GetSetting(LicensingMngtSettings1_0.c_LogingMgntSvcUrl, 0, 0);
                if (setting != null && setting.Value != null) return (string)setting.Value;
                return null;
            }
            set
            {
                Setting setting = Settings.GetSetting(LicensingMngtSettings1_0.c_LogingMgntSvcUrl, 0, 0);
                if (setting != null)
                {
                    setting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }

        private LicensingMngtModule(string currentUser, string currentDatabase, string configurationFile, string configurationKey, IntPtr parentWindowHandle)
            : base(c_ModuleName, new Version("1.0"), c_SettingKey, configurationFile, configurationKey, new Context() { CurrentUserCode = currentUser })
        {
        }

        private LicensingMngtModule(Module module)
            : base(module, c_ModuleName, new Version("1.0"), GetSettingsKey(c_SettingKey))
        {
        }

        private LicensingMngtModule(Context context)
            : base(context, c_ModuleName, new Version("1.0"), GetSettingsKey(c_SettingKey))
        {
        }

        /// <summary>
        /// Returns null when Initialize fails, so callers of GetLicensingModule must handle a null
        /// module.
        /// </summary>
        private static LicensingMngtModule CreateLicensingModule(Context coreContext)
        {
            var module = new LicensingMngtModule(coreContext);
            if (!module.Initialize())
                return null;
            return module;
        }

        private static string GetSettingsKey(string key)
        {
            // Returns an empty key when reached from another assembly; the constructors call it
            // from this assembly.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }
            Assembly assembly = Assembly.GetCallingAssembly();
            // Requires the assembly to carry a GuidAttribute, because the [0] index throws when
            // none is present.
            GuidAttribute gattr = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            byte[] hash = Encryptor.GenerateHash(key + assembly.GetName().Name + gattr.Value, (byte)20);
            // Each position comes from the two bytes at i and i+1, masked to 12 bits so it lies in
            // 0..4095, and a hash of n bytes gives n-2 positions. For example, on a little-endian
            // machine the bytes 0x34, 0x12 read as 0x1234 and mask to 0x234 = 564.
            uint[] positions = new uint[hash.Length - 2];
            for (int i = 0; i < hash.Length - 2; i++)
            {
                positions[i] = BitConverter.ToUInt16(hash, i);
                positions[i] &= 0x0FFF;
            }
            return ComputeKey(positions);
        }

        private static string ComputeKey(uint[] positions)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }
            var posToAdd = new StringBuilder();
            var data = PrivateResources.data;
            foreach (var pos in positions)
            {
                int n = (int)pos;
                // Each position selects one UTF-16 char at byte offset n*2+2 of the resource data,
                // so position 564 reads bytes 1130 and 1131. The table must hold at least 8194
                // bytes to cover the largest position, 4095.
                posToAdd.Append(BitConverter.ToChar(data, (n * 2) + 2));
            }
            return posToAdd.ToString();
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public Logger Log => m_logger ?? (m_logger = Logger.GetLogger("LicensingModule"));

        private Logger m_logger;

        /// <summary>
        /// Also matched by LicensingMngtSettings1_0.CanHandle, so changing it stops that settings
        /// handler from being selected.
        /// </summary>
        public const string c_ModuleName = "LicensingManagememt";
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "<settings-key>";

        private const double c_CacheSlidingTimeout = 2D;
    }

}
