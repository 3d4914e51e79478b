/*
 * Points the current AppDomain at another application configuration file and makes
 * ConfigurationManager read from it. SetConfigFile checks that the file exists and stores its path
 * in the AppDomain's APP_CONFIG_FILE data slot. It then clears cached static state inside
 * System.Configuration by reflection, so the next read loads the new file. GetConfigFile reads the
 * same slot back.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace OBVATO.Utilities.Helpers
{
    public static class AppConfigHelper
    {
        public static void SetConfigFile(String path)
        {
            // Checking first means a missing file fails here, with its path in the message, before
            // the AppDomain setting is changed.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path + " configuration file not found!");
            }

            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);

            // Must run after SetData: without clearing the cached state, ConfigurationManager
            // keeps returning the sections it had already loaded.
            ResetConfigurationManager();
        }

        public static String GetConfigFile()
        {
            return AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE") as String;
        }

        private static void ResetConfigurationManager()
        {
            // setting the private fields to null to regenerate the config
            // this is part of the private implimentation and might need to change.  worked for .net 4.6.1...

            var fieldInfo = typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static);
            // Setting the init state back to 0 makes ConfigurationManager run its initialization
            // again on the next access.
            fieldInfo.SetValue(null, 0);

            fieldInfo = typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            fieldInfo.SetValue(null, null);

            // ClientConfigPaths is not public, so it is looked up by full name among the
            // assembly's types; First throws if no type has that name.
            var configurationManagerType = typeof(ConfigurationManager).Assembly
                                                            .GetTypes()
                                                            .Where(x => x.FullName == "System.Configuration.ClientConfigPaths")
                                                            .First();

            fieldInfo = configurationManagerType.GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static);
            fieldInfo.SetValue(null, null);
        }
    }
}
