using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for the 1.3 version: the tables stay those of 1.2,
    /// so it has no script and only records its version.
    /// </summary>
    public class DAMultiEntitiesSchema_1_3 : DAMultiEntitiesSchema_1_2
    {
        public DAMultiEntitiesSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage)
        {
        }

        public DAMultiEntitiesSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
