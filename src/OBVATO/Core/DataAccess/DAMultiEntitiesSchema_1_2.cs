using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for the 1.2 version: the tables stay those of 1.1,
    /// so it has no script and only records its version.
    /// </summary>
    public class DAMultiEntitiesSchema_1_2 : DAMultiEntitiesSchema_1_1
    {
        public DAMultiEntitiesSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage)
        {
        }

        public DAMultiEntitiesSchema_1_2(Version version, DbStorage storage) : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
