/*
 * Publishing schema version 1.1 only replaces the create query with its own tables script. The
 * four table mappings are inherited from 1.0 unchanged.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Publishing;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAPublishingSchema_1_1 : DAPublishingSchema_1_0
    {
        /// <summary>
        /// Fixes the version at 1.1. Derived versions call the other constructor with their own.
        /// </summary>
        public DAPublishingSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        public DAPublishingSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Does not call the base, so the 1.0 tables script is not part of this version's query.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + PublishingSchemaRes_1_1.tables;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPublishingSchema_1_1");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
