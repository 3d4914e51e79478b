/*
 * Defines version 1.0 of the "audit" storage schema for AuditEntity. The constructor registers the
 * business object history table together with its column mapper. BuildCreateQuery takes the table
 * definitions from the AuditSchemaRes_1_0 resource. Later audit versions derive from this class
 * and call its constructor first, so this table stays registered in each of them.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAAuditSchema_1_0 : DASchema
    {
        #region constant

        internal static string c_name = "audit";

        #endregion

        public DAAuditSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Takes the version as a parameter so derived schemas keep this registration while
        /// reporting their own version.
        /// </summary>
        public DAAuditSchema_1_0(Version version, DbStorage storage) : base(typeof(AuditEntity), c_name, version, storage)
        {
            RegisterTable(AuditEntity.BusinessObjectHistory, ("audit.business_object_history"), BuildBusinessObjectHistory);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return (Storage.CreateQueryBuilder() + Schema.Audit.AuditSchemaRes_1_0.tables);
        }

        /// <summary>
        /// Virtual, so a derived schema can replace this column mapping; the standard Id attribute
        /// goes to the "id" column.
        /// </summary>
        protected virtual void BuildBusinessObjectHistory(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, ("id"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.ObjectClassId, ("object_class_id"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.ObjectId, ("object_id"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.ActionId, ("action_id"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.ActionTimestamp, ("action_timestamp"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.UserName, ("user_name"));
            mapper.AddMapping(BusinessObjectHistoryAttributes.Details, ("details"));
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // Created on first access and reused after that.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAAuditSchema_1_0");
                return m_logger;
            }
        }

        #endregion
    }
}
