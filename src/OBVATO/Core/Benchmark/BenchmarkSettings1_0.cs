using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// The settings of the benchmark module, version 1.0: the firm's account, the benchmark
    /// service's address (and its predefined addresses) and the date of the last month sent.
    /// </summary>
    public class BenchmarkSettings1_0 : Settings, ISettingsHandler
    {
        public const string c_version = "1.0";
        public const string c_AccountData = "BenchmarkAccountData";
        public const string c_APIURL = "BenchmarkAPIURL";
        public const string c_APIURLValues = "BenchmarkAPIURLValues";
        public const string c_PreviousEnvoyDate = "BenchmarkPreviousEnvoyDate";

        public BenchmarkSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_AccountData, typeof(string), false, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_APIURL, typeof(string), false, SettingScope.Global, string.Empty));
            AddSettingDefinition(new SettingDefinition(c_APIURLValues, typeof(BenchmarkURLValues), false, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_PreviousEnvoyDate, typeof(DateTime), false, SettingScope.Global, null));
        }

        /// <summary>
        /// No benchmark setting is encrypted.
        /// </summary>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            return module.Name.Equals("Benchmark") && settingsVersion.ToString().Equals(c_version);
        }
    }
}
