/*
 * Loads the application settings from an XML file, and when deserialization yields nothing, reads
 * the file as a legacy Configuration instead and rewrites it as XML. The database credentials
 * exist only in encrypted form, in two private fields. DbUserName and DbPassword encrypt on set
 * and decrypt on get. XmlIgnore keeps those two out of XML serialization, so only
 * EncryptedDbUserName and EncryptedDbPassword carry the stored form to and from the file. FileName
 * is filled in after loading, so a later Save() with no argument writes back to the same path.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.IO;
using System.Security;
using System.Xml.Serialization;

namespace OBVATO.Core
{
    public class ApplicationConfig
    {
        /// <summary>
        /// Holds the encrypted user name, or an empty string when the plain value last set was null
        /// or whitespace.
        /// </summary>
        private string m_DbUserName;
        private string m_DbPassword;

        public ApplicationConfig()
        {
        }

        /// <summary>
        /// Returns null when the file does not exist or when neither XML deserialization nor legacy
        /// conversion produces an object; exceptions are logged with their message and not
        /// rethrown.
        /// </summary>
        public static ApplicationConfig CreateInstance(string fileName)
        {
            ApplicationConfig applicationConfig = null;

            using (var method = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                try
                {
                    if (!File.Exists(fileName))
                    {
                        method.Error("Configuration file {0} does not exists.", fileName);
                        return null;
                    }
                    applicationConfig = new JCXmlSerializer().Deserialize<ApplicationConfig>(fileName);
                    // A null result is taken to mean the file is not XML, so the legacy name=value
                    // reader is tried next.
                    if (applicationConfig == null) // check if anything needed to convert
                    {
                        applicationConfig = TryConvert(fileName);
                    }

                    if (applicationConfig == null)
                    {
                        return null; // not even converted - got a problem
                    }

                    // FileName is XmlIgnore and never read from the file, so it is set here for
                    // Save() to fall back on.
                    applicationConfig.FileName = fileName;
                }
                catch(Exception ex)
                {
                    method.Error("Unable to read configuration file. {0}", ex.Message);
                }
            }

            return applicationConfig;
        }

        public bool Save(string fileName = null)
        {
            // A null argument falls back to the path the instance was loaded from.
            fileName = fileName ?? FileName;
            return new JCXmlSerializer().Serialize<ApplicationConfig>(this, fileName);
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string DatabaseName { get; set; }

        [XmlIgnore]
        public string DbUserName
        {
            // Only code in the same assembly can read the plain value; an empty stored value
            // returns an empty string without calling DecryptPassword.
            internal get
            {
                string name = string.Empty;
                if (!string.IsNullOrWhiteSpace(m_DbUserName))
                {
                    name = Singleton<CorePasswordEncryptor>.Instance.DecryptPassword(m_DbUserName);
                }
                return name;
            }
            // Null or whitespace input is stored as an empty string instead of being encrypted, so
            // setting "  " leaves the getter returning "".
            set
            {
                string data = string.Empty;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    data = Singleton<CorePasswordEncryptor>.Instance.EncryptPassword(value);
                }
                m_DbUserName = data;
            }
        }

        /// <summary>
        /// Returns and accepts the stored form unchanged; assigning here bypasses encryption, so
        /// the value must already be what EncryptPassword produced.
        /// </summary>
        public string EncryptedDbUserName
        {
            get { return m_DbUserName; }
            set { m_DbUserName = value; }
        }

        [XmlIgnore]
        public string DbPassword
        {
            // Same scheme as DbUserName: readable only inside the assembly, empty when nothing is
            // stored, otherwise decrypted.
            internal get
            {
                string password = string.Empty;
                if (!string.IsNullOrWhiteSpace(m_DbPassword))
                {
                    password = Singleton<CorePasswordEncryptor>.Instance.DecryptPassword(m_DbPassword);
                }
                return password;
            }
            set
            {
                string data = string.Empty;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    data = Singleton<CorePasswordEncryptor>.Instance.EncryptPassword(value);
                }
                m_DbPassword = data;
            }
        }

        public string EncryptedDbPassword
        {
            get { return m_DbPassword; }
            set { m_DbPassword = value; }
        }

        [XmlIgnore]
        public string FileName { get; set; }

        public bool ImposePasswordValidation { get; set; }

        /// <summary>
        /// ContextHelper.CreateContextFromInstance writes the instance name here and saves the file
        /// when the context it built has no entity key.
        /// </summary>
        public string EntityKey { get; set; }

        /// <summary>
        /// The kind of firm the instance is set up for (Standard unless the settings file says).
        /// </summary>
        public ClientType ClientType { get; set; }

        /// <summary>
        /// Keeps a copy of the original at fileName + ".legacy" (app.cfg becomes app.cfg.legacy).
        /// It then reads the file read-only with ContextHelper.c_Key as the encryption password, so
        /// the encrypted service user and password can be read. The five settings are copied into a
        /// new instance, which is saved as XML over the original path. Any exception or failed step
        /// returns null.
        /// </summary>
        private static ApplicationConfig TryConvert(string fileName)
        {
            ApplicationConfig applicationConfig = null;

            using (var method = LoggerHelper.CreateMethodLogger(Log, "TryConvert"))
            {
                try
                {
                    File.Copy(fileName, fileName + ".legacy");
                    var config = Configuration.CreateInstance(fileName, OpenMode.ReadOnly, ContextHelper.c_Key);
                    if (config == null)
                    {
                        method.Error("Not a legacy config file!");
                        return null;
                    }
                    applicationConfig = new ApplicationConfig();
                    applicationConfig.DatabaseName = config.GetStringSetting(Configuration10.c_dbTag);
                    // Going through DbUserName and DbPassword re-encrypts the decrypted legacy
                    // values with CorePasswordEncryptor.
                    applicationConfig.DbUserName = config.GetStringSetting(Configuration10.c_jcuser2Tag);
                    applicationConfig.DbPassword = config.GetStringSetting(Configuration10.c_jcpswd2Tag);

                    applicationConfig.Host = config.GetStringSetting(Configuration10.c_hostTag);
                    // A missing or non-numeric legacy port becomes 0.
                    applicationConfig.Port = config.GetIntSetting(Configuration10.c_portTag);

                    if (!applicationConfig.Save(fileName))
                    {
                        method.Error("Unable to save!");
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    method.Error("Unable to convert config file! {0}", ex.Message);
                    applicationConfig = null;
                }
            }

            return applicationConfig;
        }

        static Logger m_logger;
        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("ApplicationConfig");

                return m_logger;
            }
        }
    }
}
