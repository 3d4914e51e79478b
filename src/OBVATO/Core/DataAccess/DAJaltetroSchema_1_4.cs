/*
 * Defines Jaltetro schema version 1.4 over 1.3. Its create query appends the 1.4 tables resource
 * for every edition, and the document mapping gains four columns after the inherited ones.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// JALTETRO schema version 1.4 adds file timestamps, size and a user-defined date to the document
    /// mapping.
    /// </summary>
    public class DAJaltetroSchema_1_4 : DAJaltetroSchema_1_3
    {
        /// <summary>
        /// Fixes the version at 1.4 for direct use.
        /// </summary>
        public DAJaltetroSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage)
        {
        }

        public DAJaltetroSchema_1_4(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Unlike 1.1 to 1.3, there is no edition check here, so the tables script is added
        /// whatever ProductID reports.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += JaltetroSchemaRes_1_4.tables;

            return queryBuilder;
        }

        protected override void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
        {
            // Calling the base first keeps every document column mapped by earlier versions. The
            // four new attributes are appended after them.
            base.BuildJaltetroDocMapping(mapper);

            mapper.AddMapping(JaltetroDocAttributes.FileCreation, "file_created");
            mapper.AddMapping(JaltetroDocAttributes.FileModification, "file_modified");
            mapper.AddMapping(JaltetroDocAttributes.Size, "size");
            mapper.AddMapping(JaltetroDocAttributes.UserDefinedDate, "user_defined_date");
        }

        private Logger Log
        {
            get
            {
                // The logger is built on first access and cached in m_logger.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_4");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
