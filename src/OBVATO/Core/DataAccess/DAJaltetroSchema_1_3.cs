/*
 * Defines Jaltetro schema version 1.3 over 1.2 and changes only the create query. Mappings and
 * tables stay as the base chain defines them.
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
    /// JALTETRO schema version 1.3 only adds seed data, and only for the JusticeElite edition.
    /// </summary>
    public class DAJaltetroSchema_1_3 : DAJaltetroSchema_1_2
    {
        /// <summary>
        /// Fixes the version at 1.3. The two-argument constructor lets derived schemas such as 1.4
        /// pass their own.
        /// </summary>
        public DAJaltetroSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage)
        {
        }

        public DAJaltetroSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Returns only this version's script and does not repeat the 1.2 seed data.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // The resource is added only when ProductID reports JE. Otherwise the result is an
            // empty builder.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JE)
            {
                queryBuilder += JaltetroSchemaRes_1_3.dataJE;
            }

            return queryBuilder;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_3");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
