/*
 * Defines the version 2.0 configuration layout. The constructor registers eight named, typed
 * entries in the inherited entry table, and CanHandle tells callers whether a file version is
 * exactly 2.0. The initialization vector is derived from the entry names alone. Each entry pairs
 * an EntryDefinition (name, type, encrypted flag) with a string value that can be changed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Wraps a fixed definition with a string Value that stays null until something assigns it.
    /// </summary>
    public class ConfigurationEntry
    {
        public ConfigurationEntry(EntryDefinition entryDefinition)
        {
            m_entryDefinition = entryDefinition;
        }

        public EntryDefinition Definition
        {
            get
            {
                return m_entryDefinition;
            }
        }

        public string Value { get; set; }

        private EntryDefinition m_entryDefinition;
    }

    [Obsolete("Never been used!")]
    public class Configuration20 : Configuration
    {
        /// <summary>
        /// Parsed from "2.0", so Build and Revision are -1, and CanHandle compares against exactly
        /// this value.
        /// </summary>
        private static System.Version c_version = new System.Version("2.0");

        private const string c_dbTypeTag = "dbtype";
        private const string c_hostTag = "host";
        private const string c_portTag = "port";
        private const string c_dbTag = "db";
        private const string c_svcUserTag = "svcuser";
        private const string c_svcPwdTag = "svcpwd";
        private const string c_jurisServiceBase = "svchost";
        private const string c_jurisServicePort = "svcport";

        [Obsolete("Never been used!")]
        public Configuration20(string fileName, OpenMode openMode)
            : base(fileName, openMode)
        {
            m_version = c_version;

            m_entries.Add(c_dbTypeTag, new ConfigurationEntry(new EntryDefinition(c_dbTypeTag, typeof(string))));
            m_entries.Add(c_hostTag, new ConfigurationEntry(new EntryDefinition(c_hostTag, typeof(string))));
            m_entries.Add(c_portTag, new ConfigurationEntry(new EntryDefinition(c_portTag, typeof(int))));
            m_entries.Add(c_dbTag, new ConfigurationEntry(new EntryDefinition(c_dbTag, typeof(string))));
            // Only the service user and password entries pass true for the encrypted flag.
            m_entries.Add(c_svcUserTag, new ConfigurationEntry(new EntryDefinition(c_svcUserTag, typeof(string), true)));
            m_entries.Add(c_svcPwdTag, new ConfigurationEntry(new EntryDefinition(c_svcPwdTag, typeof(string), true)));
            m_entries.Add(c_jurisServiceBase, new ConfigurationEntry(new EntryDefinition(c_jurisServiceBase, typeof(string))));
            m_entries.Add(c_jurisServicePort, new ConfigurationEntry(new EntryDefinition(c_jurisServicePort, typeof(int))));
        }

        /// <summary>
        /// Version's == compares components by value, so 2.0 matches but 2.0.0 does not, because
        /// its Build is 0, not -1. A null version gives false.
        /// </summary>
        public static bool CanHandle(Version version)
        {
            if (version == c_version)
            {
                return true;
            }

            return false;
        }

        protected override byte[] ComputeInitializationVector()
        {
            // Sorting makes the result independent of the table's enumeration order. With the
            // eight tags, the joined string is dbdbtypehostportsvchostsvcportsvcpwdsvcuser.
            SortedSet<string> sorted = new SortedSet<string>();

            foreach (string s in m_entries.Keys)
            {
                sorted.Add(s);
            }

            System.Text.StringBuilder buf = new System.Text.StringBuilder();

            foreach (string s in sorted)
            {
                buf.Append(s);
            }

            // Only entry names feed the hash, never their values. Adding or renaming an entry
            // changes the vector, while editing a value does not.
            return Encryptor.GenerateHash(buf.ToString(), 16);
        }
    }

    public class EntryDefinition
    {
        /// <summary>
        /// isEncrypted defaults to false, and all three values are fixed after construction.
        /// </summary>
        public EntryDefinition(string name, Type type, bool isEncrypted = false)
        {
            m_name = name;
            m_type = type;
            m_isEncrypted = isEncrypted;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public Type Type
        {
            get
            {
                return m_type;
            }
        }

        public bool IsEncrypted
        {
            get
            {
                return m_isEncrypted;
            }
        }

        private string m_name;
        private Type m_type;
        private bool m_isEncrypted;
    }
}
