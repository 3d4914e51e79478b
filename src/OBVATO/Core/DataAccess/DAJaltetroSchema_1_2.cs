/*
 * Defines Jaltetro schema version 1.2 over 1.1 and changes only the create query. Tables and
 * mappings come from the base chain unchanged.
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
    /// JALTETRO schema version 1.2 only adds seed data, and only for the JusticeElite edition.
    /// </summary>
    public class DAJaltetroSchema_1_2 : DAJaltetroSchema_1_1
    {
        /// <summary>
        /// Fixes the version at 1.2. Subclasses go through the two-argument constructor to pass
        /// their own version.
        /// </summary>
        public DAJaltetroSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage)
        {
        }

        public DAJaltetroSchema_1_2(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Builds a new query from Storage rather than extending the 1.1 query, so the 1.1 seed
        /// data is not part of this result.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Only JE gets the 1.2 seed resource. Every other edition gets an empty builder back.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JE)
            {
                queryBuilder += JaltetroSchemaRes_1_2.dataJE;
            }

            return queryBuilder;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_2");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
