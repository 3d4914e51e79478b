/*
 * Version 1.5 of the base schema. On top of 1.4 it registers the key/value table and its mapping,
 * and its create script is only the 1.5 tables resource. The version is passed through to the 1.4
 * constructor, so the user-settings table and the earlier tables are registered before the
 * key/value one.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Base;

namespace OBVATO.Core.DataAccess
{
    #region Database Schema 1.5 (framework 4.3)

    /// <summary>
    /// Base schema v1.5
    /// </summary>
    internal class DABaseSchema_1_5 : DABaseSchema_1_4
    {
        #region Members

        private Logger m_logger;

        #endregion

        #region Consructors / Desturctors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DABaseSchema_1_5(Storage.DbStorage storage) : this(storage, new Version(1, 5))
        {
        }

        /// <summary>
        /// Version constructor
        /// </summary>
        public DABaseSchema_1_5(Storage.DbStorage storage, Version version) : base(storage, version)
        {
            // Because the 1.4 constructor has already run by this point, the registrations for
            // both versions exist together on a 1.5 instance.
            RegisterTable(BaseEntity.KeyValue, "base.key_value", BuildKeyValueMapping);
        }

        #endregion

        #region DASchema: Build Methods 

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.5 tables resource goes into the builder here; the 1.4 create query is not
            // called.
            return Storage.CreateQueryBuilder() + BaseSchemaRes_1_5.tables;
        }

        private void BuildKeyValueMapping(StorageAttributesMapper mapper)
        {
            // Unlike the user-settings mapping, no StandardAttributes.Id is mapped for this table.
            // The mapping starts with the tracking columns and also maps the Deleted flag.
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            // Key and value go to the columns kv_key and kv_value, not to the plain key and value
            // names that the user-settings table uses.
            mapper.AddMapping(KeyValueAttributes.Key, "kv_key");
            mapper.AddMapping(KeyValueAttributes.Value, "kv_value");
        }

        #endregion

        #region Instances

        /// <summary>
        /// ActionsLog instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_5");
                }

                return m_logger;
            }
        }

        #endregion
    }

    #endregion
}
