using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schéma de données métier version 1.3
    /// </summary>
    internal class DABusinessSchema_1_3 : DABusinessSchema_1_2
    {
        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="storage">object de stockage</param>
        public DABusinessSchema_1_3(DbStorage storage) : base(new Version("1.3"), storage) { }
        /// <summary>
        /// The single-argument constructor calls the 1.2 base directly with version 1.3, instead of
        /// going through this overload. Both end with the same base call.
        /// </summary>
        public DABusinessSchema_1_3(Version version, DbStorage storage)
            : base(version, storage) { }

        /// <summary>
        /// The 1.3 step adds only data rows and no table DDL, so the tables must already exist from
        /// an earlier version.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                    BusinessSchemaRes_1_3.data;
        }
    }
}
