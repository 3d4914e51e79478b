/*
 * Resolves the folders of an installed instance from its configuration file or context. The
 * instance's server folder is the parent of the folder that holds its configuration file. Most
 * helpers build on GetJcSrvPathFromContext, which falls back to a _JcSrv folder inside the
 * document root when no configuration is known. Instances are matched to configuration files and
 * folders by scanning the instances listed by FenmeRoRegistry, and the constants give folder names
 * relative to those roots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.Constants;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.Utils
{
    public static class JCPathHelper
    {
        public static string c_WinWord = c_Source + Path.DirectorySeparatorChar + "WINWORD";
        public const string c_Majour = "Majour";
        public const string c_Source = "JcSource";
        public const string c_Base = "JcBase";
        public static string c_Modele = c_Source + Path.DirectorySeparatorChar + "_Modele";
        public static string c_EventConfig = c_Source + Path.DirectorySeparatorChar + "_EventConfig";
        /// <summary>
        /// Uses c_Modele, which is already set because static fields initialise in declaration
        /// order; the result is JcSource/_Modele/Report.
        /// </summary>
        public static string c_ReportModele = c_Modele + Path.DirectorySeparatorChar + "Report";
        public const string c_DocGarbadge = "_Corbeille";
        public static string c_ActivityTemplateTmp = c_Base + Path.DirectorySeparatorChar + "ActivityTemplateTmp";
        public static string c_DocTempFolder = "_tmp";
        public const string c_EmailTemplateFolder = "EmailTemplate";
        public const string c_EmailTemplatesFolder = "EmailTemplates";
        private const string c_JEMajFilename = "MajIxdeVex.exe";
        private const string c_ChronoMajFilename = "MajChronoLogiq.exe";

        public static string GetConfigFromInstance(string instance)
        {
            return FenmeRoRegistry.GetConfigPath(instance);
        }

        /// <summary>
        /// Compares each instance's configuration path with configfile, ignoring case, and returns
        /// the first match, or an empty string when none matches.
        /// </summary>
        public static string GetInstanceFromConfig(string configfile)
        {
            string instance = String.Empty;
            List<string> instances = FenmeRoRegistry.GetInstances();
            foreach (string inst in instances)
            {
                if (String.Equals(GetConfigFromInstance(inst), configfile, StringComparison.OrdinalIgnoreCase))
                {
                    instance = inst;
                    break;
                }
            }
            return instance;
        }

        /// <summary>
        /// A missing context, configuration or file name gives an empty string without consulting
        /// the registry.
        /// </summary>
        public static string GetInstanceFromContext(Context context)
        {
            string instance = String.Empty;
            if (context != null && context.Configuration != null)
            {
                if (!String.IsNullOrEmpty(context.Configuration.FileName))
                {
                    instance = JCPathHelper.GetInstanceFromConfig(context.Configuration.FileName);
                }
            }
            return instance;
        }

        public static string GetJcSrvPathFromInstance(string instance, string subPath = "")
        {
            return GetJcSrvPathFromConfig(GetConfigFromInstance(instance), subPath);
        }

        /// <summary>
        /// Goes two levels up from the file, so root/Conf/app.config gives root; subPath is then
        /// appended when given.
        /// </summary>
        public static string GetJcSrvPathFromConfig(string configfile, string subPath = "")
        {
            string jcSrvPath = Path.GetDirectoryName(configfile);
            jcSrvPath = Directory.GetParent(jcSrvPath).FullName;
            if (!String.IsNullOrEmpty(subPath))
            {
                jcSrvPath = Path.Combine(jcSrvPath, subPath);
            }
            return jcSrvPath;
        }

        public static string GetJcSrvPathFromContext(Context context, string subPath = "")
        {
            string jcSrvPath = "";
            // Any missing piece of the context leaves the path empty, which triggers the fallback
            // below.
            if (context != null && context.Configuration != null && !String.IsNullOrEmpty(context.Configuration.FileName))
            {
                jcSrvPath = JCPathHelper.GetJcSrvPathFromConfig(context.Configuration.FileName, subPath);
            }

            if (string.IsNullOrEmpty(jcSrvPath))
            {
                // Si context null ou GetJcSrvPathFromConfig vide on passe par un calcul alternatif
                // Le répertoire _JcSrv référence dans la config cliente, il defini donc une racine pour toutes les instances installées sur le poste, 
                // il n'est pas pertinent de s'en servir pour déterminer le répertoire pour une config précise.
                // Comme on n'a pas le context on utilise le répertoire des documents (_JcSrv est au même niveau que _JCDocument)
                string jcDocumentPath = GetJcDocumentPathFromContext(context);
                // The fallback applies only when both the document root and its _JcSrv child
                // exist. The sub-path is appended without checking that it exists, and otherwise
                // the result stays empty.
                if (!string.IsNullOrEmpty(jcDocumentPath) && Directory.Exists(jcDocumentPath))
                {
                    string jcSrvPathDefault = Path.Combine(jcDocumentPath, "_JcSrv");
                    if (Directory.Exists(jcSrvPathDefault))
                    {
                        if (string.IsNullOrEmpty(subPath))
                        {
                            jcSrvPath = jcSrvPathDefault;
                        }
                        else
                        {
                            jcSrvPath = Path.Combine(jcSrvPathDefault, subPath);
                        }
                    }
                }
            }
            return jcSrvPath;
        }

        /// <summary>
        /// Returns the core module's document path, or an empty string when there is no core module
        /// or it has no path.
        /// </summary>
        public static string GetJcDocumentPathFromContext(Context context)
        {
            CoreModule core = CoreModule.GetCoreModule(context);
            if (core != null)
            {
                string jcdocpath = core.GetJCDocumentPath();
                if (!string.IsNullOrEmpty(jcdocpath))
                {
                    return jcdocpath;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only an existing folder is looked up. The first instance whose server folder is that
        /// folder or contains it wins; otherwise the result is an empty string.
        /// </summary>
        public static string GetInstanceFromPath(string path)
        {
            string instance = string.Empty;
            if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
            {
                List<string> instances = FenmeRoRegistry.GetInstances();
                for (int i = 0; i < instances.Count; i++)
                {
                    bool found = false;
                    string config = GetConfigFromInstance(instances[i]);
                    if (!string.IsNullOrEmpty(config))
                    {
                        string srvPath = GetJcSrvPathFromConfig(config, "");
                        if (IsSubPath(path, srvPath))
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        instance = instances[i];
                        break;
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Equal paths match, ignoring case. Otherwise root gets a trailing separator so that a
        /// sibling sharing its prefix does not match: with root a/b, a/b/c matches but a/bc does
        /// not.
        /// </summary>
        public static bool IsSubPath(string path, string root)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root))
            {
                return false;
            }
            if (path.Equals(root, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public static string GetMajPathFromContext(Context context)
        {
            string filename = GetMajFileName();
            return Path.Combine(GetJcSrvPathFromContext(context, JCPathHelper.c_Majour), filename);
        }

        /// <summary>
        /// The JE product uses c_JEMajFilename; every other product id gets c_ChronoMajFilename.
        /// </summary>
        public static string GetMajFileName()
        {
            if (Singleton<ProductID>.Instance.ID() != ProductID.Product.JE)
            {
                return c_ChronoMajFilename;
            }
            return c_JEMajFilename;
        }

        public static string GetEventConfigFolder(Context context, string eventName, string subPath = "")
        {
            // Segments here are joined with a backslash literal. Example: event E with sub-path S
            // gives c_EventConfig\E\S, resolved under the server folder.
            string eventFolder = JCPathHelper.c_EventConfig + "\\" + eventName;
            if (!string.IsNullOrEmpty(subPath))
            {
                eventFolder = eventFolder + "\\" + subPath;
            }
            return GetJcSrvPathFromContext(context, eventFolder);
        }

        public static string GetEmailTemplateEventConfigFolder(Context context, string eventName, string extension = "")
        {
            // An extension such as html selects the folder EmailTemplate.html instead of
            // EmailTemplate.
            string templateFolder = string.IsNullOrWhiteSpace(extension) ? JCPathHelper.c_EmailTemplateFolder : $"{JCPathHelper.c_EmailTemplateFolder}.{extension}";
            return GetEventConfigFolder(context, eventName, templateFolder);
        }

        public static string GetEmailTemplatesEventConfigFolder(Context context, string templateName)
        {
            // Uses EmailTemplates as the event name, so each template gets its own folder beneath
            // it.
            return GetEventConfigFolder(context, JCPathHelper.c_EmailTemplatesFolder, templateName);
        }

        public static string GetTempFolderFromContext(Context context)
        {
            // With no document root, Path.Combine returns the relative name _tmp.
            return Path.Combine(JCPathHelper.GetJcDocumentPathFromContext(context), c_DocTempFolder);
        }
    }
}
