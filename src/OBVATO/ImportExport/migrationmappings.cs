/*
 * Holds the translation tables for a migration run, most keyed and valued by int ids; the tables
 * the other helpers use map a source id to its destination id. MigrationMappings builds every
 * table up front and exposes each through a get-only property, so callers fill and read the same
 * instances for as long as the owning MigrationContext keeps this object. MigrationMapping extends
 * ConcurrentDictionary with a Get that returns the type's default for a missing key and an Add
 * that rejects duplicates with ArgumentException. MigrationMappingStr flattens a two-part key into
 * one string, which ListMapping uses to key list values by type name and source id.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.ImportExport
{
    public class MigrationMappings
    {
        /// <summary>
        /// Each table is created by its field initializer and only exposed through a getter, so
        /// callers can add and read entries but cannot replace the table.
        /// </summary>
        private MigrationMapping<int, int> m_InfoBurreau = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> InfoBurreauMapping
        {
            get
            {
                return m_InfoBurreau;
            }
        }

        /// <summary>
        /// Filled by MigrationContext.MapEmployees with source actor id to destination actor id for
        /// each mapped employee.
        /// </summary>
        private MigrationMapping<int, int> m_Actor = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ActorMapping
        {
            get
            {
                return m_Actor;
            }
        }

        private MigrationMapping<int, int> m_AddressMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> AddressMapping
        {
            get
            {
                return m_AddressMapping;
            }
        }

        private MigrationMapping<int, int> m_EmailMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> EmailMapping
        {
            get
            {
                return m_EmailMapping;
            }
        }

        /// <summary>
        /// Read by MigrationUtils.TransfertClassificationItemLink, which treats a result of 0 as an
        /// unmapped item.
        /// </summary>
        private MigrationMapping<int, int> m_ClassificationItemMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ClassificationItemMapping
        {
            get
            {
                return m_ClassificationItemMapping;
            }
        }

        private MigrationMapping<int, int> m_ClassificationDefMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ClassificationDefMapping
        {
            get
            {
                return m_ClassificationDefMapping;
            }
        }

        /// <summary>
        /// Keyed by list type name and source value id joined by an underscore; written by
        /// ListImporter and read by MigrationUtils.GetLocalizableString.
        /// </summary>
        private MigrationMappingStr<int> m_ListMapping = new MigrationMappingStr<int>();
        public MigrationMappingStr<int> ListMapping
        {
            get
            {
                return m_ListMapping;
            }
        }

        private MigrationMapping<int, int> m_ContactMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ContactMapping
        {
            get
            {
                return m_ContactMapping;
            }
        }

        private MigrationMapping<int, int> m_ClientMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ClientMapping
        {
            get
            {
                return m_ClientMapping;
            }
        }

        private MigrationMapping<int, int> m_ShareCategoryMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ShareCategoryMapping
        {
            get
            {
                return m_ShareCategoryMapping;
            }
        }

        private MigrationMapping<int, int> m_ShareAccountMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ShareAccountMapping
        {
            get
            {
                return m_ShareAccountMapping;
            }
        }

        private MigrationMapping<int, int> m_ShareTrxMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ShareTrxMapping
        {
            get
            {
                return m_ShareTrxMapping;
            }
        }

        private MigrationMapping<int, int> m_TimeTableMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> TimeTableMapping
        {
            get
            {
                return m_TimeTableMapping;
            }
        }

        /// <summary>
        /// Source holiday id to destination holiday id, only for holidays whose SystemId exists in
        /// both contexts.
        /// </summary>
        private MigrationMapping<int, int> m_HolidaysMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> HolidaysMapping
        {
            get
            {
                return m_HolidaysMapping;
            }
        }

        private MigrationMapping<int, int> m_EventTemplateMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> EventTemplateMapping
        {
            get
            {
                return m_EventTemplateMapping;
            }
        }

        private MigrationMapping<int, int> m_MatterMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> MatterMapping
        {
            get
            {
                return m_MatterMapping;
            }
        }

        private MigrationMapping<int, int> m_ActivityDefMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ActivityDefMapping
        {
            get
            {
                return m_ActivityDefMapping;
            }
        }

        private MigrationMapping<int, int> m_PlanningMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> PlanningMapping
        {
            get
            {
                return m_PlanningMapping;
            }
        }

        private MigrationMapping<int, int> m_PeriodicityMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> PeriodicityMapping
        {
            get
            {
                return m_PeriodicityMapping;
            }
        }

        private MigrationMapping<int, int> m_ActivityMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ActivityMapping
        {
            get
            {
                return m_ActivityMapping;
            }
        }

        private MigrationMapping<int, int> m_CurrencyMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> CurrencyMapping
        {
            get
            {
                return m_CurrencyMapping;
            }
        }

        /// <summary>
        /// Source employee id to destination employee id, filled from the employee mapping file; it
        /// stays empty when no such file exists.
        /// </summary>
        private MigrationMapping<int, int> m_EmployeeMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> EmployeeMapping
        {
            get
            {
                return m_EmployeeMapping;
            }
        }

        private MigrationMapping<int, int> m_SequenceDefMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> SequenceDefMapping
        {
            get
            {
                return m_SequenceDefMapping;
            }
        }

        private MigrationMapping<int, int> m_NumberExpressionMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> NumberExpressionMapping
        {
            get
            {
                return m_NumberExpressionMapping;
            }
        }

        private MigrationMapping<int, int> m_FolderMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> FolderMapping
        {
            get
            {
                return m_FolderMapping;
            }
        }

        private MigrationMapping<int, int> m_MatterIdToClassIdMapper = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> MatterIdToClassIdMapper
        {
            get
            {
                return m_MatterIdToClassIdMapper;
            }
        }

        /// <summary>
        /// The only table with a reference value: Get returns null for a matter with no entry
        /// rather than an empty set.
        /// </summary>
        private MigrationMapping<int, HashSet<string>> m_MatterIdToPathMappingMapper = new MigrationMapping<int, HashSet<string>>();
        public MigrationMapping<int, HashSet<string>> MatterIdToPathMappingMapper
        {
            get
            {
                return m_MatterIdToPathMappingMapper;
            }
        }

        private MigrationMapping<int, int> m_JaltetroDocMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> JaltetroDocMapping
        {
            get
            {
                return m_JaltetroDocMapping;
            }
        }

        private MigrationMapping<int, int> m_ChatMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ChatMapping
        {
            get
            {
                return m_ChatMapping;
            }
        }

        private MigrationMapping<int, int> m_ChatMessageMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ChatMessageMapping
        {
            get
            {
                return m_ChatMessageMapping;
            }
        }

        private MigrationMapping<int, int> m_FeeMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> FeeMapping
        {
            get
            {
                return m_FeeMapping;
            }
        }

        private MigrationMapping<int, int> m_GLAccountMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> GLAccountMapping
        {
            get
            {
                return m_GLAccountMapping;
            }
        }

        private MigrationMapping<int, int> m_ReferencementMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ReferencementMapping
        {
            get
            {
                return m_ReferencementMapping;
            }
        }

        private MigrationMapping<int, int> m_ProfileMapping = new MigrationMapping<int, int>();
        public MigrationMapping<int, int> ProfileMapping
        {
            get
            {
                return m_ProfileMapping;
            }
        }
    }

    /// <summary>
    /// ConcurrentDictionary lets several threads add and read entries at once; the methods below
    /// add a lookup that never throws and an insert that never overwrites.
    /// </summary>
    public class MigrationMapping<K, V> : System.Collections.Concurrent.ConcurrentDictionary<K, V>
    {
        public V Get(K key)
        {
            // For a missing key TryGetValue leaves rc at default(V), e.g. 0 for int, so callers
            // cannot tell an absent key from a stored 0.
            V rc = default(V);
            TryGetValue(key, out rc);
            return rc;
        }

        public void Add(K key, V value)
        {
            // TryAdd fails only when the key already exists and keeps the earlier value; the
            // exception makes a second mapping of the same key a hard failure instead of a silent
            // overwrite or skip.
            if (!TryAdd(key, value))
                throw new ArgumentException(string.Format("The key {0} already exists!", key));
        }
    }

    /// <summary>
    /// Stores two-part keys flattened into one string, so pairs such as list type and source id
    /// share one dictionary.
    /// </summary>
    public class MigrationMappingStr<V> : MigrationMapping<string, V>
    {
        /// <summary>
        /// Uses the same key computation as Add, so a pair stored with Add is found here.
        /// </summary>
        public V Get(object keypart1, object keypart2)
        {
            return Get(ComputeKey(keypart1, keypart2));
        }

        public void Add(object keypart1, object keypart2, V value)
        {
            Add(ComputeKey(keypart1, keypart2), value);
        }

        private string ComputeKey(object keypart1, object keypart2)
        {
            // Joins the string forms of both parts with an underscore, e.g. contact_role and 12
            // become contact_role_12.
            return string.Format("{0}_{1}", keypart1, keypart2);
        }
    }
}
