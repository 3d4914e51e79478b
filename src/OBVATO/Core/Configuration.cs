/*
 * Reads and writes a legacy configuration file made of name=value lines. The abstract
 * Configuration holds a dictionary of known entries, and the subclass picked from the file's
 * configversion line adds its own entry definitions and computes the initialization vector.
 * CreateInstance either loads an existing file (read the version, build the matching subclass,
 * fill in values for known names) or builds a new instance for version 2.0. If a password is
 * given, it then derives the key from the password and the vector. Encrypted entries stay
 * encrypted in memory and on disk: GetStringSetting decrypts, SetObjectSetting encrypts, and both
 * leave encrypted entries alone when no key is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Utilities;
using System.Reflection;
using System.IO;

namespace OBVATO.Core
{
    [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
    public abstract class Configuration
    {
        /// <summary>
        /// Names the line that holds the file format version; it is also an entry key, so Save
        /// writes it back with the other settings.
        /// </summary>
        const string c_versionTag       = "configversion";
        const string c_currentVersion   = "2.0";

        /// <summary>
        /// Keyed by entry name with the default case-sensitive comparer. Only names present here
        /// are read from a file, set or saved, so unknown lines in a file are dropped on the next
        /// Save.
        /// </summary>
        protected Dictionary<string, ConfigurationEntry> m_entries;

        protected Version           m_version;
        /// <summary>
        /// Stays null unless CreateInstance is given an encryption password.
        /// </summary>
        protected byte[]            m_initializationVector;

        /// <summary>
        /// A null key marks the instance as having no encryption; encrypted entries are then
        /// neither decrypted nor written.
        /// </summary>
        private byte[] m_encryptionKey;
        private string m_fileName;
        private OpenMode m_openMode;

        /// <summary>
        /// Called from CreateInstance after construction, when the subclass has added all its
        /// entries, so the vector can be derived from them.
        /// </summary>
        protected abstract byte[] ComputeInitializationVector();

        protected Configuration(string fileName, OpenMode openMode)
        {
            m_fileName = fileName;
            m_openMode = openMode;

            m_encryptionKey         = null;
            m_initializationVector  = null;

            m_entries = new Dictionary<string, ConfigurationEntry>();
            // The base constructor runs first, so every subclass starts with the version entry
            // before adding its own.
            m_entries.Add(c_versionTag, new ConfigurationEntry(new EntryDefinition(c_versionTag, typeof(string), false)));
        }

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public static Configuration CreateInstance(string fileName, OpenMode openMode, string encryptionPassword = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }
            Assembly callingAssembly = Assembly.GetCallingAssembly();

            Configuration configuration = null;

            if (System.IO.File.Exists(fileName) && (openMode == OpenMode.ReadOnly || openMode == OpenMode.ReadWrite))
            {
                configuration = Load(fileName, openMode);
            }
            else // creating new below
            {
                configuration = CreateInstance(fileName, openMode, new Version(c_currentVersion));
                configuration.SetObjectSetting(c_versionTag, c_currentVersion);
            }

            // initialize encryption
            if (configuration != null && encryptionPassword != null)
            {
                // The vector is computed before the key because key generation takes it as input.
                configuration.m_initializationVector    = configuration.ComputeInitializationVector();
                configuration.m_encryptionKey           = Encryptor.GenerateKey(encryptionPassword, configuration.m_initializationVector);
            }

            return configuration;
        }

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public string GetStringSetting(string tagName)
        {
            if (string.IsNullOrWhiteSpace(tagName))
            {
                return null;
            }

            string value = string.Empty;
            ConfigurationEntry entry = null;
            if (m_entries.TryGetValue(tagName, out entry))
            {
                if (entry.Definition.IsEncrypted && m_encryptionKey != null)
                {
                    value = Encryptor.Decrypt(entry.Value, m_encryptionKey, m_initializationVector);
                }
                else if (entry.Definition.IsEncrypted == false)
                {
                    value = entry.Value;
                }
            }

            return value;
        }

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public int GetIntSetting(string tagName)
        {
            if (string.IsNullOrWhiteSpace(tagName))
            {
                return 0;
            }
            int value = 0;

            string stringValue = GetStringSetting(tagName);
            if (string.IsNullOrWhiteSpace(stringValue) == false)
            {
                int.TryParse(stringValue, out value);
            }

            return value;
        }

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public void SetObjectSetting(string tagName, object value)
        {
            if (string.IsNullOrWhiteSpace(tagName) || value == null)
            {
                return;
            }

            ConfigurationEntry entry = null;
            if (m_entries.TryGetValue(tagName, out entry))
            {
                SetObjectSetting(entry, value);
            }
        }

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public bool Save()
        {
            bool result = false;
            if (m_openMode == OpenMode.ReadOnly)
            {
                return false;
            }

            try
            {
                using (StreamWriter sw = System.IO.File.CreateText(m_fileName))
                {
                    foreach (var entry in m_entries.Values)
                    {
                        sw.WriteLine("{0}={1}", entry.Definition.Name, entry.Value);
                    }
                    result = true;
                }
            }
            catch {}

            return result;
        }

        public Version Version
        {
            get { return m_version; }
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        /// <summary>
        /// Any exception while reading leaves the result null, as does a missing version line or a
        /// version no subclass handles.
        /// </summary>
        private static Configuration Load(string fileName, OpenMode openMode)
        {
            if (System.IO.File.Exists(fileName) == false)
            {
                return null;
            }

            Configuration configuration = null;

            try
            {
                // first read version of the file
                Version version = ReadVersion(fileName);

                // create instance by version
                if (null != version)
                {
                    configuration = CreateInstance(fileName, openMode, version);
                }

                // initialize by reading file content
                if (configuration != null)
                {
                    // Read only fills values for names the chosen subclass defined, so the version
                    // must be known before the file content is applied.
                    configuration.Read(fileName);
                }
            }
            catch
            {
                configuration = null;
            }

            return configuration;
        }

        /// <summary>
        /// Scans until the first line that starts with configversion, ignoring case, and has '='
        /// after its first character. The trimmed text after '=' is parsed, so "ConfigVersion =
        /// 1.0" gives 1.0. A parse or I/O error is caught and yields null.
        /// </summary>
        private static Version ReadVersion(string fileName)
        {
            Version version = null;

            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    bool versionFound   = false;
                    string line         = null;
                    while ((line = sr.ReadLine()) != null && !versionFound)
                    {
                        if (line.StartsWith(c_versionTag, StringComparison.InvariantCultureIgnoreCase))
                        {
                            int index = line.IndexOf('=');
                            if (index > 0)
                            {
                                version = new Version(line.Substring(index+1).Trim());
                                versionFound = true;
                            }
                        }
                    }
                }
            }
            catch {}

            return version;
        }

        /// <summary>
        /// Version equality compares components, so 1.0 goes to Configuration10, a version accepted
        /// by Configuration20.CanHandle goes there, and any other version returns null.
        /// </summary>
        private static Configuration CreateInstance(string fileName, OpenMode openMode, Version version)
        {
            Configuration configuration = null;

            if (Configuration10.CanHandle(version))
            {
                configuration = new Configuration10(fileName, openMode);
            }

            else if (Configuration20.CanHandle(version))
            {
                configuration = new Configuration20(fileName, openMode);
            }

            return configuration;
        }

        /// <summary>
        /// Splits each line at its first '='. The name is not trimmed but the value is, so
        /// "host=srv " sets host to "srv", while "host = srv" is skipped because "host " has no
        /// entry. Values are stored as read, so encrypted ones stay encrypted. An error stops
        /// reading but keeps the values already set.
        /// </summary>
        private bool Read(string fileName)
        {
            bool result = false;
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        int index = line.IndexOf('=');
                        if (index > 0)
                        {
                            string name     = line.Substring(0, index);
                            string value    = line.Substring(index+1).Trim();

                            ConfigurationEntry entry = null;
                            if (m_entries.TryGetValue(name, out entry))
                            {
                                entry.Value = value;
                            }
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// An encrypted entry is left unchanged when no key exists. Other values are stored as
        /// their ToString text, so the int 8080 becomes "8080", and encryption is applied after
        /// that conversion.
        /// </summary>
        private void SetObjectSetting(ConfigurationEntry entry, object value)
        {
            if (entry == null)
            {
                return;
            }

            if (entry.Definition.IsEncrypted && m_encryptionKey == null)
            {
                return;
            }

            if (value.GetType() == typeof(string))
            {
                entry.Value = value as string;
            }
            else
            {
                entry.Value = value.ToString();
            }

            if (entry.Definition.IsEncrypted)
            {
                entry.Value = Encryptor.Encrypt(entry.Value, m_encryptionKey, m_initializationVector);
            }
        }

    }

    [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
    public class Configuration10 : Configuration
    {
        /// <summary>
        /// Line names used by version 1.0 files; the constructor registers each one as an entry.
        /// </summary>
        public const string c_dbTypeTag     = "dbtype";
        public const string c_hostTag       = "host";
        public const string c_portTag       = "port";
        public const string c_dbPathTag     = "dbpath";
        public const string c_encodingTag   = "encoding";

        public const string c_dbTag         = "db";
        public const string c_pathTag       = "path";
        public const string c_servpathTag   = "servpath";
        public const string c_langTag       = "lang";

        public const string c_chostTag      = "chost";
        public const string c_cportTag      = "cport";
        public const string c_cdbpathTag    = "cdbpath";

        public const string c_jcuserTag     = "jcuser";
        public const string c_jcpswdTag     = "jcpswd";

        /// <summary>
        /// ApplicationConfig.TryConvert reads the service user and password through these two tags.
        /// </summary>
        public const string c_jcuser2Tag    = "jcusersvc";
        public const string c_jcpswd2Tag    = "jcpswdsvc";

        public const string c_maxusersTag   = "maxusers";

        public const string c_jcdocumentsTag = "jcdocuments";

        [Obsolete("Use only legacy stuff like OBVATO.Core.Ixdevex")]
        public Configuration10(string fileName, OpenMode openMode) : base(fileName, openMode)
        {
            m_version   = c_version;

            m_entries.Add(c_dbTypeTag,      new ConfigurationEntry(new EntryDefinition(c_dbTypeTag,     typeof(string), false)));
            m_entries.Add(c_hostTag,        new ConfigurationEntry(new EntryDefinition(c_hostTag,       typeof(string), false)));
            m_entries.Add(c_portTag,        new ConfigurationEntry(new EntryDefinition(c_portTag,       typeof(int),    false)));
            m_entries.Add(c_dbPathTag,      new ConfigurationEntry(new EntryDefinition(c_dbPathTag,     typeof(string), false)));
            m_entries.Add(c_encodingTag,    new ConfigurationEntry(new EntryDefinition(c_encodingTag,   typeof(string), false)));

            m_entries.Add(c_dbTag,          new ConfigurationEntry(new EntryDefinition(c_dbTag,         typeof(string), false)));
            m_entries.Add(c_pathTag,        new ConfigurationEntry(new EntryDefinition(c_pathTag,       typeof(string), false)));
            m_entries.Add(c_servpathTag,    new ConfigurationEntry(new EntryDefinition(c_servpathTag,   typeof(string), false)));
            m_entries.Add(c_langTag,        new ConfigurationEntry(new EntryDefinition(c_langTag,       typeof(string), false)));

            m_entries.Add(c_chostTag,       new ConfigurationEntry(new EntryDefinition(c_chostTag,      typeof(string), false)));
            m_entries.Add(c_cportTag,       new ConfigurationEntry(new EntryDefinition(c_cportTag,      typeof(int),    false)));
            m_entries.Add(c_cdbpathTag,     new ConfigurationEntry(new EntryDefinition(c_cdbpathTag,    typeof(string), false)));

            // The true flag marks the encrypted entries: both user and password pairs and
            // maxusers.
            m_entries.Add(c_jcuserTag,      new ConfigurationEntry(new EntryDefinition(c_jcuserTag,     typeof(string), true)));
            m_entries.Add(c_jcpswdTag,      new ConfigurationEntry(new EntryDefinition(c_jcpswdTag,     typeof(string), true)));
            m_entries.Add(c_maxusersTag,    new ConfigurationEntry(new EntryDefinition(c_maxusersTag,   typeof(int),    true)));
            m_entries.Add(c_jcuser2Tag,     new ConfigurationEntry(new EntryDefinition(c_jcuser2Tag,    typeof(string), true)));
            m_entries.Add(c_jcpswd2Tag,     new ConfigurationEntry(new EntryDefinition(c_jcpswd2Tag,    typeof(string), true)));

            m_entries.Add(c_jcdocumentsTag, new ConfigurationEntry(new EntryDefinition(c_jcdocumentsTag, typeof(string), false)));
        }

        /// <summary>
        /// Uses Version equality, which compares every component, so "1.0" matches but "1.0.0" does
        /// not, because its build number is 0 instead of undefined.
        /// </summary>
        public static bool CanHandle(Version version)
        {
            if (version == c_version)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sorts the entry names with SortedSet so the result does not depend on dictionary order,
        /// concatenates the 19 names (configversion plus the 18 added here), and hashes the string.
        /// Adding, removing or renaming any entry therefore changes the vector and the key derived
        /// from it.
        /// </summary>
        protected override byte[] ComputeInitializationVector()
        {
            SortedSet<string> sorted = new SortedSet<string>();

            foreach (string name in m_entries.Keys)
            {
                sorted.Add(name);
            }

            StringBuilder builder = new StringBuilder();
            foreach (string name in sorted)
            {
                builder.Append(name);
            }

            return Encryptor.GenerateHash(builder.ToString(), (byte)16);
        }

        /// <summary>
        /// A static field rather than a const because Version is a class; it is assigned before any
        /// instance is built, so the constructor can read it.
        /// </summary>
        private static Version c_version = new Version("1.0");
    }
}
