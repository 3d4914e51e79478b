using Microsoft.Win32;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Licensing
{
    /// <summary>
    /// The instance, user name and language of the last login on this computer, kept for the
    /// current Windows user under the product's registry key (subkey LastLogin).
    /// </summary>
    public class LastLogin
    {
        private const string c_SubKey = "LastLogin";
        private const string c_Instance = "Instance";
        private const string c_UserName = "UserName";
        private const string c_Language = "Language";

        public string Instance { get; set; }
        public string UserName { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// Reads the values stored for the current Windows user; missing values stay null.
        /// </summary>
        public static LastLogin Load()
        {
            LastLogin lastLogin = new LastLogin();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                if (key != null)
                {
                    lastLogin.Instance = key.GetValue(c_Instance) as string;
                    lastLogin.UserName = key.GetValue(c_UserName) as string;
                    lastLogin.Language = key.GetValue(c_Language) as string;
                }
            }
            return lastLogin;
        }

        /// <summary>
        /// Writes the values; a null value removes the stored one.
        /// </summary>
        public void Save()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                Write(key, c_Instance, Instance);
                Write(key, c_UserName, UserName);
                Write(key, c_Language, Language);
            }
        }

        private static string KeyName
        {
            get { return FenmeRoRegistry.ProductKey() + "\\" + c_SubKey; }
        }

        private static void Write(RegistryKey key, string name, string value)
        {
            if (value == null)
                key.DeleteValue(name, false);
            else
                key.SetValue(name, value, RegistryValueKind.String);
        }
    }
}
