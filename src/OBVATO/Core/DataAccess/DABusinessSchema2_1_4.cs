/*
 * Defines version 1.4 of the BusinessEntity2 schema. On top of the registrations made by its base
 * constructors it adds the form table with a single approver column mapping. Its create script
 * comes from the BusinessSchemaRes2_1_4 resource.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Adds support for Form entity.
    /// </summary>
    internal class DABusinessSchema2_1_4 : DABusinessSchema2_1_3
    {

        public DABusinessSchema2_1_4(Version version, DbStorage storage)
            : this(typeof(BusinessEntity2), c_name, version, storage)
        {
        }

        /// <summary>
        /// Each of the other constructors chains to this one, so the form table is registered after
        /// all base registrations, whatever type and name are passed.
        /// </summary>
        public DABusinessSchema2_1_4(Type schemaType, string name, Version version, DbStorage storage) : base(schemaType, name, version, storage)
        {
            RegisterTable(BusinessEntity2.Form, ("business.form"), BuildFormMapping);
        }

        public DABusinessSchema2_1_4(DbStorage storage) : this(new Version(1, 4), storage)
        { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return (Storage.CreateQueryBuilder() + Schema.Business.BusinessSchemaRes2_1_4.tables);
        }

        protected virtual void BuildFormMapping(StorageAttributesMapper mapper)
        {
            // Only the approver id is mapped here; the method is virtual, so a derived schema can
            // override it.
            mapper.AddMapping(FormAttributes.ApproverId, ("approver_id"));
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema2_1_4");
                return m_logger;
            }
        }

        #endregion
    }
}
