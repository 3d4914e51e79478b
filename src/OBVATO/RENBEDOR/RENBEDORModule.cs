/*
 * Exposes the RENBEDOR service settings as a module whose string properties each read or write one
 * named setting and save the store at once. GetRENBEDORModule hands out the instance already held
 * by the Context, or builds and initializes a new one and caches it only if that succeeds. Both
 * constructors pass the base class a key made by GetSettingsKey, which hashes a key string with
 * the assembly name and Guid attribute, after which ComputeKey turns the hash into characters
 * taken from a resource byte array. Initialize picks the dev or prod service URL from IsDevMode,
 * and setting IsDevMode rewrites the URL and service-account credentials together.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using OBVATO.Classes;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    using OBVATO.Utilities;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Module = OBVATO.Core.DataObjects.Module;

    /// <summary>
    /// Gère les commandes d'accès aux serveurs de RENBEDOR
    /// </summary>
    public class RENBEDORModule : Module, IEditableModule
    {
        /// <summary>
        /// Module for the RENBEDOR service. Its settings are encrypted, and the live instance is cached
        /// in the Context under "RENBEDORModuleInstance".
        /// </summary>
        static Logger s_logger;
        private const string c_ModuleName = "RENBEDOR";

        private const string c_SettingVersion = "1.0";
        /// <summary>
        /// This text never reaches the base class as is; GetSettingsKey mixes it with the assembly
        /// identity first.
        /// </summary>
        private const string c_SettingKey = "<SETTINGS_KEY>";

        private const string c_RENBEDORServiceURLDev = "https://uat.eservicecorp.ca:8443/services/RENBEDORSoap";
        private const string c_RENBEDORServiceURLProd = "https://webservice.eservicecorp.ca/services/RENBEDORSoap";

        private static Logger Log
        {
            get
            {
                // The logger is created on first use and the static field keeps it for every later
                // call.
                if (s_logger == null) s_logger = Logger.GetLogger("RENBEDORModule");
                return s_logger;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="module"></param>
        public RENBEDORModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public RENBEDORModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
        }


        /// <summary>
        /// Static initialiser.
        /// </summary>
        /// <param name="coreContext"></param>
        /// <returns></returns>
        public static RENBEDORModule GetRENBEDORModule(Context coreContext)
        {
            // A null context yields null rather than an exception, so callers such as
            // Utils.GetRENBEDOREndpointAddress must check the result.
            if (coreContext != null)
            {
                RENBEDORModule module = coreContext["RENBEDORModuleInstance"] as RENBEDORModule;
                if (module == null)
                {
                    // No cached instance yet, so one is built; the result can still be null when
                    // initialization fails.
                    module = CreateRENBEDORModule(coreContext);
                }
                return module;
            }
            return null;
        }

        /// <summary>
        /// Create Renbedor Module
        /// </summary>
        /// <param name="coreContext"></param>
        /// <returns></returns>
        private static RENBEDORModule CreateRENBEDORModule(Context coreContext)
        {

            RENBEDORModule result = new RENBEDORModule(coreContext);
            // Only a module whose Initialize succeeded is stored, so a failure leaves the Context
            // without an entry and the next GetRENBEDORModule call tries again.
            if (result.Initialize())
            {
                coreContext["RENBEDORModuleInstance"] = result;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Parent public method shadowing for added functionalities
        /// </summary>
        /// <returns></returns>
        public override bool Initialize()
        {
            // A module that is already initialized skips everything below, so the URL is chosen
            // and saved only on the first successful call.
            if (!this.IsInitialized)
            {
                bool isInitialized = base.Initialize();
                if (isInitialized)
                {
                    // The URL follows the stored dev flag, which reads as false when the setting
                    // has no value, so a fresh setup gets the production address.
                    if (this.IsDevMode)
                    {
                        this.RENBEDORServiceURL = c_RENBEDORServiceURLDev;
                    }
                    else
                    {
                        this.RENBEDORServiceURL = c_RENBEDORServiceURLProd;
                    }
                    this.Settings.SaveSettings();
                }
            }
            // Returns the property rather than the local result, so the answer reflects the base
            // class state.
            return IsInitialized;
        }

        /// <summary>
        /// RENBEDOR user
        /// </summary>
        public string Username
        {
            get
            {
                Setting setting = Settings.GetSetting("RENBEDORUsername", 0, 0);
                // A missing setting and a null value both read as an empty string; the same rule
                // holds for every string property below.
                return (setting != null && setting.Value != null) ? (string)setting.Value : String.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting("RENBEDORUsername", 0, 0);
                // Each assignment is written through to storage immediately by SaveSettings, one
                // save per property set.
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// RENBEDOR Password
        /// </summary>
        public string Password
        {
            get
            {
                Setting setting = Settings.GetSetting("RENBEDORPassword", 0, 0);
                return (setting != null && setting.Value != null) ? (string)setting.Value : String.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting("RENBEDORPassword", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// Service account username
        /// </summary>
        public string JurisUsername
        {
            get
            {
                Setting setting = Settings.GetSetting("RENBEDORJurisUsername", 0, 0);
                return (setting != null && setting.Value != null) ? (string)setting.Value : String.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting("RENBEDORJurisUsername", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// RENBEDOR Juris Password
        /// </summary>
        public string JurisPassword
        {
            get
            {
                Setting setting = Settings.GetSetting("RENBEDORJurisPassword", 0, 0);
                return (setting != null && setting.Value != null) ? (string)setting.Value : String.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting("RENBEDORJurisPassword", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// RENBEDOR Service URL
        /// </summary>
        public string RENBEDORServiceURL
        {
            get
            {
                Setting setting = Settings.GetSetting("RENBEDORServiceURL", 0, 0);
                return (setting != null && setting.Value != null) ? (string)setting.Value : String.Empty;
            }
            set
            {
                Setting setting = Settings.GetSetting("RENBEDORServiceURL", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        private static string GetSettingsKey(string key)
        {
            // When the caller is another assembly the method returns an empty string instead of a
            // derived key.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }
            Assembly executingAssemblyFromStackFrame = Assembly.GetCallingAssembly();
            var customAttributes = executingAssemblyFromStackFrame.GetCustomAttributes(typeof(GuidAttribute), true);
            // Takes the first Guid attribute, so the assembly must declare one or the index access
            // throws.
            GuidAttribute attribute = (GuidAttribute)customAttributes[0];
            AssemblyName attributeValue = executingAssemblyFromStackFrame.GetName();
            // The key text, assembly short name and Guid are concatenated before hashing, so
            // changing any one of them changes every derived character.
            byte[] hashData = Encryptor.GenerateHash(key + attributeValue.Name + attribute.Value, (byte)20);
            // One position per overlapping pair of hash bytes, which gives two fewer positions
            // than hash bytes.
            uint[] positions = new uint[hashData.Length - 2];
            for (int i = 0; i < (hashData.Length - 2); i++)
            {
                positions[i] = (uint)BitConverter.ToUInt16(hashData, i);
                // Masking keeps the low 12 bits, range 0 to 4095; for example bytes 0x34 then 0x12
                // read on a little-endian machine as 0x1234 = 4660, and 4660 & 4095 = 564.
                positions[i] &= 4095;
            }
            return ComputeKey(positions);
        }

        private static string ComputeKey(uint[] positions)
        {

            // Same caller check as GetSettingsKey; a call from another assembly gets an empty
            // string.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            StringBuilder key = new StringBuilder();

            byte[] data = PrivateResources.data;
            foreach (uint position in positions)
            {
                int realPosition = ((int)position);
                // Each position picks one two-byte char at byte offset position * 2 + 2, so
                // position 564 reads bytes 1130 and 1131, and position 4095 needs the array to
                // hold at least 8194 bytes.
                key.Append(
                    BitConverter.ToChar(
                        data,
                        (realPosition * sizeof(char)) + 2));
            }

            // The key has exactly one character per position.
            return key.ToString();
        }

        /// <summary>
        /// Determines if sandbox mode is present. 
        /// </summary>
        public bool IsDevMode
        {
            get
            {
                // A null cast result becomes false through GetValueOrDefault, so dev mode is off
                // unless explicitly stored as true.
                return ObjectExtension.CastTo<bool?>(Settings.GetSetting("RENBEDORIsDevMode", 0, 0).Value).GetValueOrDefault();
            }
            set
            {
                // These writes go straight to the settings rather than through the properties, so
                // the single SaveSettings at the end persists the flag, URL and both credentials
                // in one step.
                Settings.GetSetting("RENBEDORIsDevMode").Value = value;
                if (value)
                {
                    // Dev mode switches the URL and service-account credentials together so they
                    // match the chosen environment.
                    Settings.GetSetting("RENBEDORServiceURL").Value = c_RENBEDORServiceURLDev;
                    Settings.GetSetting("RENBEDORJurisUsername").Value = "<RENBEDOR_DEV_USERNAME>";
                    Settings.GetSetting("RENBEDORJurisPassword").Value = "<RENBEDOR_DEV_PASSWORD>";
                }
                else
                {
                    // Leaving dev mode restores the production URL and the production
                    // service-account credentials.
                    Settings.GetSetting("RENBEDORServiceURL").Value = c_RENBEDORServiceURLProd;
                    Settings.GetSetting("RENBEDORJurisUsername").Value = "<RENBEDOR_USERNAME>";
                    Settings.GetSetting("RENBEDORJurisPassword").Value = "<RENBEDOR_PASSWORD>";
                }
                Settings.SaveSettings();
            }
        }
        
    }
}
