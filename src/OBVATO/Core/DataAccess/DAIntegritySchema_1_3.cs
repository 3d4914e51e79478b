/*
 * Defines version 1.3 of the integrity schema on 1.2, registering no tables of its own and
 * replacing the create query with the 1.3 function resource text.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Integrity;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAIntegritySchema_1_3 : DAIntegritySchema_1_2
    {
        public DAIntegritySchema_1_3(DbStorage storage) : this(new Version(1, 3), storage) { }

        /// <summary>
        /// Internal, so code outside the assembly can only use the storage-only constructor, which
        /// fixes the version at 1.3.
        /// </summary>
        internal DAIntegritySchema_1_3(Version v, DbStorage storage) : base(v, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IntegritySchemaRes_1_3.function;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIntegritySchema_1_3"));
        private Logger m_logger;
    }
}
