using System;
using System.Diagnostics;
using System.IO;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Reads an instance's version either from its database or from the core assembly in its
    /// installation folder.
    /// </summary>
    public static class JCVersionHelper
    {
        public const string c_VersionDllSubPath = "Assemblies/OBVATO.Core.dll";

        /// <summary>
        /// Retourne la version demandée selon son Instance
        /// </summary>
        /// <param name="instance">Nom de l'instance</param>
        /// <param name="CheckInDatabase">Si true, obtient la version dans la base, sinon obtient la dernière version de l'executable depuis le répertoire d'installation</param>
        /// <returns>Retourne une instance de la classe Version</returns>
        public static Version GetInstanceVersion(string instance, bool CheckInDatabase = true)
        {
            Version appVersion = null;
            if (CheckInDatabase)
                appVersion = GetDatabaseVersion(instance);
            else
                appVersion = GetDllVersion(instance, c_VersionDllSubPath);

            return appVersion;
        }

        /// <summary>
        /// Retourne la version basée sur la version du JCCore dans la base de données
        /// </summary>
        /// <param name="instance">Nom de l'instance</param>
        /// <returns>Retourne une instance de la classe Version</returns>
        public static Version GetDatabaseVersion(string instance)
        {
            Version appVersion = null;
            try
            {
                // On utilise la classe JCLoginDB pour extraire les deux sqlKeys qui sont indispensables pour être en mesure de vérifier la version dans la base sans authentifier avec l'utilisateur Admin
                // On ne peut pas se servir de GetAppVersion directement depuis JCLogin car le context est fait avec JCConcurenteDb qui n'implémente pas les méthodes de GetAppVersion sur le temps de l'implémentation de cette fonctionalité (la procédure OBVATO.GetAppVersion n'existait pas dans les versions antérieures à la v18)
                var c = ContextHelper.CreateContextFromInstance(instance, (x) => { return new Storage.JCLoginDb(x, true); });
                if (c != null)
                {
                    appVersion = GetDatabaseVersion(c);
                }
            }
            catch { }
            return appVersion;
        }

        public static Version GetDatabaseVersion(Context context)
        {
            Version appVersion = null;
            if (context != null)
            {
                CoreModule core = CoreModule.GetCoreModule(context);
                if (core != null)
                {
                    appVersion = core.GetAppVersion();
                }
            }
            return appVersion;
        }

        /// <summary>
        /// If the installation folder is unknown, a fixed default version is returned; if the
        /// folder exists but the DLL is missing or unreadable, null is returned.
        /// </summary>
        public static Version GetDllVersion(string instance, string dllSubPath = c_VersionDllSubPath)
        {
            Version appVersion = null;
            string instanceFolder = FenmeRoRegistry.GetInstallationPath(instance);
            if (!String.IsNullOrEmpty(instanceFolder) && Directory.Exists(instanceFolder))
            {
                try
                {
                    string jcCoreDllPath = Path.Combine(instanceFolder, dllSubPath);
                    if (File.Exists(jcCoreDllPath))
                    {
                        // ProductVersion must be plain dotted numbers; any suffix makes Parse
                        // throw, and the result is then null.
                        appVersion = Version.Parse(FileVersionInfo.GetVersionInfo(jcCoreDllPath).ProductVersion);
                    }
                }
                catch { }
            }
            else
            {
                // arbitrairement la version d'installation
                appVersion = new Version("20.21.02.99"); 
            }
            return appVersion;
        }


        public static Version GetExeVersion()
        {
            Version appVersion = null;
            try
            {
                appVersion = Version.Parse(FileVersionInfo.GetVersionInfo(typeof(JCVersionHelper).Assembly.Location).ProductVersion);
            }
            catch { }

            return appVersion;
        }
    }
}
