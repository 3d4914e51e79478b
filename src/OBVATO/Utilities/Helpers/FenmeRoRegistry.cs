using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Reads and writes the product's settings in the registry, under SOFTWARE\FenmeRo\&lt;product
    /// registry key&gt;: the installed instances (LocalMachine, one subkey each under Instances,
    /// with their configuration file, installation folder and last version), the single sign-on
    /// settings (LocalMachine, overridden by the user's own under CurrentUser) and the web
    /// servers the user connects to (CurrentUser).
    /// </summary>
    public static class FenmeRoRegistry
    {
        private const String c_CompanyKey = @"SOFTWARE\FenmeRo";
        private const String c_Instances = "Instances";
        private const String c_ConfigPath = "ConfigPath";
        private const String c_InstallationPath = "InstallationPath";
        private const String c_LastVersion = "LastVersion";
        private const String c_SSO = "SSO";
        private const String c_SSOIds = "SSOIds";
        private const String c_AlvoBexServers = "AlvoBexServers";

        /// <summary>
        /// The key of a product; with no product registry key given, the current product's.
        /// </summary>
        public static String ProductKey(String productRegistryKey = null)
        {
            return c_CompanyKey + "\\" + (String.IsNullOrEmpty(productRegistryKey) ? Singleton<ProductID>.Instance.RegistryKey() : productRegistryKey);
        }

        public static List<String> GetInstances(String productRegistryKey = null)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey(productRegistryKey) + "\\" + c_Instances))
            {
                return key == null ? new List<String>() : key.GetSubKeyNames().ToList();
            }
        }

        public static String GetConfigPath(String instance, String productRegistryKey = null)
        {
            return GetInstanceValue(instance, productRegistryKey, c_ConfigPath);
        }

        public static String GetInstallationPath(String instance, String productRegistryKey = null)
        {
            return GetInstanceValue(instance, productRegistryKey, c_InstallationPath);
        }

        /// <summary>
        /// Null when the instance has no version registered or it can't be read as a version.
        /// </summary>
        public static Version GetLastVersion(String instance, String productRegistryKey = null)
        {
            Version version;
            return Version.TryParse(GetInstanceValue(instance, productRegistryKey, c_LastVersion), out version) ? version : null;
        }

        public static void SetLastVersion(Version version, String instance, String productRegistryKey = null)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstanceKey(instance, productRegistryKey)))
            {
                key.SetValue(c_LastVersion, version.ToString(), RegistryValueKind.String);
            }
        }

        /// <summary>
        /// The machine's single sign-on settings, with the user's own settings over them.
        /// </summary>
        public static Dictionary<String, String> GetSSOConfig()
        {
            Dictionary<String, String> config = ReadValues(Registry.LocalMachine, c_SSO);
            foreach (KeyValuePair<String, String> pair in ReadValues(Registry.CurrentUser, c_SSO))
            {
                config[pair.Key] = pair.Value;
            }
            return config;
        }

        public static void SetUserSSOConfig(Dictionary<String, String> config)
        {
            WriteValues(Registry.CurrentUser, c_SSO, config);
        }

        /// <summary>
        /// The sign-on providers offered, display name to identifier.
        /// </summary>
        public static Dictionary<String, String> GetSSOIds()
        {
            return ReadValues(Registry.LocalMachine, c_SSOIds);
        }

        /// <summary>
        /// The web servers, name to address.
        /// </summary>
        public static Dictionary<String, String> GetAlvoBexServers()
        {
            return ReadValues(Registry.CurrentUser, c_AlvoBexServers);
        }

        /// <summary>
        /// Adds the servers, or replaces the address of those already known by their name.
        /// </summary>
        public static void AddAlvoBexServers(Dictionary<String, String> servers)
        {
            WriteValues(Registry.CurrentUser, c_AlvoBexServers, servers);
        }

        private static String InstanceKey(String instance, String productRegistryKey)
        {
            return ProductKey(productRegistryKey) + "\\" + c_Instances + "\\" + instance;
        }

        private static String GetInstanceValue(String instance, String productRegistryKey, String name)
        {
            if (String.IsNullOrEmpty(instance))
            {
                return null;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstanceKey(instance, productRegistryKey)))
            {
                return key == null ? null : key.GetValue(name) as String;
            }
        }

        private static Dictionary<String, String> ReadValues(RegistryKey root, String subKey)
        {
            Dictionary<String, String> values = new Dictionary<String, String>();
            using (RegistryKey key = root.OpenSubKey(ProductKey() + "\\" + subKey))
            {
                if (key != null)
                {
                    foreach (String name in key.GetValueNames())
                    {
                        values[name] = Convert.ToString(key.GetValue(name));
                    }
                }
            }
            return values;
        }

        private static void WriteValues(RegistryKey root, String subKey, Dictionary<String, String> values)
        {
            using (RegistryKey key = root.CreateSubKey(ProductKey() + "\\" + subKey))
            {
                foreach (KeyValuePair<String, String> pair in values)
                {
                    key.SetValue(pair.Key, pair.Value ?? String.Empty, RegistryValueKind.String);
                }
            }
        }
    }
}
