/*
 * Settings classes for ServicesModule. The base class supplies no encryptor. The 1.0 class defines
 * two system-scope string settings: the service base address, with no default, and the job
 * database name, with a default. CanHandle reports whether a module and version pair belongs to
 * this class.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Service.Common
{
    public class ServicesSettings : Settings
    {
        public ServicesSettings(Module module, Version version, string keyPassword, Context context = null) : base(module, version, keyPassword, context)
        {

        }

        protected override OBVATO.Utilities.Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }


    public class ServicesSettings1_0 : ServicesSettings, ISettingsHandler
    {
        const string c_version = "1.0";

        const string c_ServiceBaseAddress = "ServiceBaseAddress";
        const string c_ServiceJobDBName = "ServiceJobDBName";

        /// <summary>
        /// Public so that ServicesHelper can use it as the fallback job database name.
        /// </summary>
        public const string c_DefaultServiceJobDatabaseName = "jc_job_processor";

        public ServicesSettings1_0(Module module, Version version, string keyPassword, Context context = null) : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(
               c_ServiceBaseAddress,
               typeof(string),
               false,
               SettingScope.System,
               null)
            );
            AddSettingDefinition(new SettingDefinition(
              c_ServiceJobDBName,
              typeof(string),
              false,
              SettingScope.System,
              c_DefaultServiceJobDatabaseName)
           );
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;
            // The name must equal ServicesModule's own module name, and the version is compared by
            // its text. Version(1,0) gives "1.0" and matches, while Version(1,0,0) gives "1.0.0"
            // and does not.
            if (module.Name.Equals("ServicesModule") && settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }
            return canHandle;
        }

        internal string ServicesBaseAddress
        {
            // A stored value that is not a string makes this cast throw, while null passes through
            // as null.
            get { return (string)GetSettingValue(c_ServiceBaseAddress); }
            set { SetSettingValue(c_ServiceBaseAddress, value); }
        }
        internal string ServiceJobDBName
        {
            get { return (string)GetSettingValue(c_ServiceJobDBName); }
            set { SetSettingValue(c_ServiceJobDBName, value); }
        }
    }
}
