/*
 * Builds and caches one SYRANOR module object per framework context, and exposes its stored
 * settings as string properties. GetREQModule looks for an instance already cached in the context.
 * On a miss, CreateREQModule constructs one, runs Initialize, and caches it only if that succeeds.
 * Both constructors give the base Module the module name, a settings version of 1.0, and a key
 * string from GetSettingsKey. GetSettingsKey hashes a constant with the assembly's name and GUID,
 * then uses the hash to pick characters out of an embedded resource.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Represents an OBVATO.SYRANOR module, an external module to the OBVATO Application Framework.
    /// 
    /// This object is intended to be used as a singleton object.
    /// </summary>
    public class REQModule : OBVATO.Core.DataObjects.Module
    {
        /// <summary>
        /// Name of the module.
        /// </summary>
        private const string c_ModuleName = "SYRANOR";

        /// <summary>
        /// Version of the module settings.
        /// </summary>
        private const string c_SettingVersion = "1.0";

        /// <summary>
        /// String used to generate the encryption key for this module's settings.
        /// </summary>
        private const string c_SettingKey = "SETTINGS_KEY_PLACEHOLDER";
        
        #region CoreContext Helpers

        /// <summary>
        /// Creates a new instance of the SYRANOR module.
        /// </summary>
        /// <param name="module">A COreModule instance that describes this module.</param>
        public REQModule(OBVATO.Core.DataObjects.Module module) : base(module, c_ModuleName, new Version(c_SettingVersion), REQModule.GetSettingsKey(c_SettingKey))
        { }


        /// <summary>
        /// Creates a new instance of the SYRANOR module.
        /// </summary>
        /// <param name="context">The context instance to derive module information from.</param>
        public REQModule(Context context) : base(context, c_ModuleName, new Version(c_SettingVersion), REQModule.GetSettingsKey(c_SettingKey))
        { }



        /// <summary>
        /// Gets the singleton instance of the SYRANOR module.        
        /// </summary>        
        /// <param name="coreContext">CoreContext to use to locate the singleton.</param>
        /// <returns>Singleton instance of the SYRANOR module.</returns>
        public static REQModule GetREQModule(Context coreContext)
        {
            // A null context falls back to the current context held by the Contexts singleton. If
            // that is also null, the method returns null rather than creating a module.
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                // The instance is cached in the context under "SYRANORModuleInstance"; each context
                // therefore holds its own shared module.
                REQModule theModule = coreContext["SYRANORModuleInstance"] as REQModule;
                // The as-cast turns both a missing entry and an entry of another type into null.
                // Either case builds a new module, which replaces the entry if it initializes.
                if (theModule == null)
                    theModule = CreateREQModule(coreContext);

                return theModule;
            }
            return null;
        }

        /// <summary>
        /// Create an instance of the SYRANOR module and placed it as a singleton within the CoreContext. 
        /// </summary>
        /// <param name="coreContext">CoreContext to initialize the module in.</param>
        /// <returns>The new instance of the SYRANOR module instance.</returns>
        private static REQModule CreateREQModule(Context coreContext)
        {
            REQModule theModuleInstance = new REQModule(coreContext);
            // The instance is cached only when Initialize returns true. On failure nothing is
            // stored and null is returned, so the next GetREQModule call for this context tries
            // again.
            if (theModuleInstance.Initialize())
            {
                coreContext["SYRANORModuleInstance"] = theModuleInstance;
            }
            else
            {
                theModuleInstance = null;
            }
            return theModuleInstance;
        }
        #endregion

        #region properties
        public string ServiceURL
        {
            get
            {
                // Each getter maps a missing setting or a null value to an empty string, so it
                // never returns null. The cast assumes the stored value is a string.
                var setting = Settings.GetSetting(REQSettings1_0.c_ServiceURL);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                // Unlike the getter, the setter writes straight into the object GetSetting
                // returns, so a definition with this name has to be registered.
                Setting setting = Settings.GetSetting(REQSettings1_0.c_ServiceURL);
                setting.Value = value;
            }
        }

        [Obsolete]
        public string Username
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORUsername);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting(REQSettings1_0.c_SYRANORUsername);
                setting.Value = value;
            }
        }

        [Obsolete]
        public string Password
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORPassword);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting(REQSettings1_0.c_SYRANORPassword);
                setting.Value = value;
            }
        }

        [Obsolete]
        public string SYRANORServiceTokenURL
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORServiceTokenURL);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting(REQSettings1_0.c_SYRANORServiceTokenURL);
                setting.Value = value;
            }
        }

        [Obsolete]
        public string SYRANORServiceURL
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORServiceURL);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting(REQSettings1_0.c_SYRANORServiceURL);
                setting.Value = value;
            }
        }

        [Obsolete]
        public string SYRANORClientID
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORClientID);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                // ClientID and UserID are written by name through SetSettingValue instead of
                // through the Setting object.
                Settings.SetSettingValue(REQSettings1_0.c_SYRANORClientID, value);
            }
        }

        [Obsolete]
        public string SYRANORUserID
        {
            get
            {
                var setting = Settings.GetSetting(REQSettings1_0.c_SYRANORUserID);
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                Settings.SetSettingValue(REQSettings1_0.c_SYRANORUserID, value);
            }
        }

        #endregion

        #region Encryption
        /// <summary>
        /// The constant, the calling assembly's simple name and its GuidAttribute value are
        /// concatenated and hashed. The hash is then cut into character positions for ComputeKey. A
        /// call from any assembly other than this one gets string.Empty back.
        /// </summary>
        private static string GetSettingsKey(string key)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return string.Empty;

            Assembly assembly = Assembly.GetCallingAssembly();
            // Indexing [0] requires the assembly to carry a GuidAttribute; without one the empty
            // array makes this throw IndexOutOfRangeException.
            GuidAttribute guid = (GuidAttribute)(assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0]);
            string operand = key + assembly.GetName().Name + guid.Value;
            
            byte[] hash = OBVATO.Utilities.Encryptor.GenerateHash(operand, 20);
            // There are two fewer positions than hash bytes, so a 20-byte hash gives 18 positions
            // and therefore an 18-character key.
            uint[] positions = new uint[hash.Length - 2];
            for (int i = 0; i < hash.Length - 2; i++)
            {
                // Pairs overlap: position i reads bytes i and i+1 in the platform's byte order,
                // and the mask keeps the low 12 bits, so each position is 0 to 4095. On a
                // little-endian machine, bytes 0x34, 0x12 give 0x1234, which masks to 0x234 = 564.
                positions[i] = BitConverter.ToUInt16(hash, i);
                positions[i] &= 0x0FFF;
            }

            return ComputeKey(positions);
        }

        /// <summary>
        /// Each position selects one two-byte character from the embedded resource at offset
        /// position*2+2, skipping the first two bytes. The key has one character per position, in
        /// the same order.
        /// </summary>
        private static string ComputeKey(uint[] positions)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return string.Empty;

            StringBuilder key = new StringBuilder();
            byte[] keydata = OBVATO.SYRANOR.Settings.PrivateResources.data;

            foreach (uint position in positions)
            {
                int pos = (int)position;
                // Position 564 reads bytes 1130 and 1131. The largest position, 4095, reads bytes
                // 8192 and 8193, so the resource needs at least 8194 bytes or BitConverter throws.
                key.Append(BitConverter.ToChar(keydata, pos * 2 + 2));
            }

            return key.ToString();
        }
        #endregion

        private static Logger s_logger = null;
        /// <summary>
        /// The logger is created on first access and then reused through the static field.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (s_logger == null)
                    s_logger = Logger.GetLogger("REQModule");
                return s_logger;
            }
        }
    }
}
