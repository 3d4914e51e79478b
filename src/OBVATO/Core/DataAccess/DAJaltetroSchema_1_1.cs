/*
 * Defines Jaltetro schema version 1.1 on top of 1.0 and overrides only the create query, whose
 * content depends on the product edition.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// JALTETRO schema version 1.1 only adds seed data for the JusticeElite edition, and it adds no
    /// mappings.
    /// </summary>
    public class DAJaltetroSchema_1_1 : DAJaltetroSchema_1_0
    {
        /// <summary>
        /// Passes 1.1 as the version. Derived schemas use the other constructor to pass their own.
        /// </summary>
        public DAJaltetroSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        public DAJaltetroSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Starts from an empty builder from Storage and does not include the 1.0 script. For any
        /// product other than JE the builder comes back empty, so this version then adds nothing.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // The edition is read from the ProductID singleton on every call, not cached in this
            // class.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JE)
            {
                queryBuilder += JaltetroSchemaRes_1_1.dataJE;
            }

            return queryBuilder;
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first read and kept in m_logger, so later reads reuse
                // it.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_0");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

        
    }
}
