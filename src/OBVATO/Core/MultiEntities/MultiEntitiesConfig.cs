using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Settings of the multi-entities hub, an XML file like ApplicationConfig: the hub database
    /// (Host, Port, DatabaseName and credentials of the base class), the prefix of the entities'
    /// database names, the template entities are created from, the e-mail templates, the folder of
    /// updates, the hub api and the infra of this server. A context made by CreateContext carries
    /// it (Context.c_MultiEntitiesConfig), which makes that context a multi-entities one.
    /// </summary>
    public class MultiEntitiesConfig : ApplicationConfig
    {
        private static Logger m_logger;

        public string DbPrefix { get; set; }

        public string EntityTemplate { get; set; }

        public string EmailTemplateRoot { get; set; }

        public string ConfigurationBucketName { get; set; }

        public string UpdateFolder { get; set; }

        public string HubApiURL { get; set; }

        public string CurrentInfraKey { get; set; }

        /// <summary>
        /// The folder of the entity templates' backups (one a template, by key).
        /// </summary>
        public string TemplateBackupDir { get; set; }

        /// <summary>
        /// The root folder of the entities' documents.
        /// </summary>
        public string DocumentsRoot { get; set; }

        /// <summary>
        /// The user name of the owner given to the JurisZone entities.
        /// </summary>
        public string JurisZoneOwnerUserName { get; set; }

        /// <summary>
        /// The host of the JurisZone entities' databases; 0 or less places them on the main entity's host.
        /// </summary>
        public int JurisZoneHostId { get; set; }

        /// <summary>
        /// The backup the JurisZone databases are made from: a file name in TemplateBackupDir or a full path.
        /// </summary>
        public string JurisZoneTemplate { get; set; }

        /// <summary>
        /// The key of the parent given to the JurisZone entities; empty for the main entity's parent.
        /// </summary>
        public string JurisZoneParentKey { get; set; }

        /// <summary>
        /// The root folder of the JurisZone entities' documents.
        /// </summary>
        public string JurisZoneJaltetroRootPath { get; set; }

        /// <summary>
        /// The licence external id read for the JurisZone entities; 0 for the main entity's one.
        /// </summary>
        public int JurisZoneLicenceExternalId { get; set; }

        /// <summary>
        /// The host of the report results' database.
        /// </summary>
        public int ReportResultDBHostId { get; set; }

        public List<EmailTemplate> EmailTemplates { get; set; } = new List<EmailTemplate>();

        /// <summary>
        /// Returns null when the file is missing or is not such a configuration.
        /// </summary>
        public static new MultiEntitiesConfig CreateInstance(string fileName)
        {
            using (var method = LoggerHelper.CreateMethodLogger(Log, "CreateInstance"))
            {
                try
                {
                    if (!File.Exists(fileName))
                    {
                        method.Error("Configuration file {0} does not exists.", fileName);
                        return null;
                    }

                    MultiEntitiesConfig config = new JCXmlSerializer().Deserialize<MultiEntitiesConfig>(fileName);
                    if (config != null)
                        config.FileName = fileName;
                    return config;
                }
                catch (Exception ex)
                {
                    method.Error("Unable to read configuration file. {0}", ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// The template of this name (case ignored), null when the configuration has none. The
        /// folder of an entity's own template is looked up by BTJobDef.GetTemplateFolderPath.
        /// </summary>
        public EmailTemplate GetEmailTemplate(string templateName, string entityKey = null)
        {
            if (string.IsNullOrWhiteSpace(templateName) || EmailTemplates == null)
                return null;

            return EmailTemplates.FirstOrDefault(x => string.Equals(x.Name, templateName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A context logged in on the hub database (MultiEntitiesDb) that carries this
        /// configuration; null when the hub database cannot be reached.
        /// </summary>
        public Context CreateContext(IJCProgress progress = null)
        {
            Context context = ContextHelper.CreateContext(DbUserName, DbPassword.ToSecureString(), null, Host, Port, new MultiEntitiesDb(DatabaseName), progress);
            if (context != null)
            {
                context.Configuration = this;
                context[Context.c_MultiEntitiesConfig] = this;
            }
            return context;
        }

        /// <summary>
        /// The hub context of the configuration file; null when the file cannot be read or the
        /// hub database cannot be reached.
        /// </summary>
        public static Context CreateContext(string configFile, IJCProgress progress)
        {
            MultiEntitiesConfig config = CreateInstance(configFile);
            return config?.CreateContext(progress);
        }

        private static Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.MultiEntitiesConfig")); }
        }
    }
}
