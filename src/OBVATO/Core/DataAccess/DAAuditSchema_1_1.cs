/*
 * Defines version 1.1 of the audit schema on top of 1.0. The inherited constructor registers the
 * history table, then this one adds the business object logging table and its detail table.
 * BuildCreateQuery does not call the base method, so the AuditSchemaRes_1_1 resource replaces the
 * 1.0 definitions instead of adding to them. Each logging row describes an object, its action and
 * a parent object, and each detail row points back to a logging row.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAAuditSchema_1_1 : DAAuditSchema_1_0
    {
        public DAAuditSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        /// <summary>
        /// The base constructor runs first, so tables are registered in the order history, logging,
        /// then logging detail.
        /// </summary>
        public DAAuditSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(AuditEntity.BusinessObjectLogging, ("audit.business_object_logging"), BuildBusinessObjectLogging);
            RegisterTable(AuditEntity.BusinessObjectLoggingDetail, ("audit.business_object_logging_detail"), BuildBusinessObjectLoggingDetail);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The whole create script comes from the 1.1 resource, and the 1.0 script is not
            // appended to it.
            return (Storage.CreateQueryBuilder() + Schema.Audit.AuditSchemaRes_1_1.tables);
        }

        /// <summary>
        /// Next to each id (class, object, action, parent class, parent object) the mapping keeps a
        /// matching label column, so the text is stored in the row beside the id.
        /// </summary>
        protected void BuildBusinessObjectLogging(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, ("id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ObjectClassId, ("object_class_id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ObjectClassLabel, ("object_class_label"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ObjectId, ("object_id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ObjectLabel, ("object_label"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ActionId, ("action_id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ActionLabel, ("action_label"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ActionTimestamp, ("action_timestamp"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.UserName, ("user_name"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ParentObjectClassId, ("parent_object_class_id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ParentObjectClassLabel, ("parent_object_class_label"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ParentObjectId, ("parent_object_id"));
            mapper.AddMapping(BusinessObjectLoggingAttributes.ParentObjectLabel, ("parent_object_label"));
        }

        protected void BuildBusinessObjectLoggingDetail(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, ("id"));
            // Links each detail row to its logging row through business_object_logging_id.
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.BusinessObjectLoggingId, ("business_object_logging_id"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.ObjectClassId, ("object_class_id"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.ObjectClassLabel, ("object_class_label"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.ObjectId, ("object_id"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.PropertyId, ("property_id"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.PropertyName, ("property_name"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.ActionId, ("action_id"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.ActionLabel, ("action_label"));
            // Old and new values are kept in separate columns of the same row, keyed by property
            // id and property name.
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.OldValue, ("old_value"));
            mapper.AddMapping(BusinessObjectLoggingDetailAttributes.NewValue, ("new_value"));
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // Created on first access and reused after that.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAAuditSchema_1_1");
                return m_logger;
            }
        }

        #endregion
    }
}
