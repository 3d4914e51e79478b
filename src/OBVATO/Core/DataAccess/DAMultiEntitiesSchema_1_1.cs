using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for the 1.1 version: the tables stay those of 1.0,
    /// so it has no script and only records its version (MultiEntitiesSchema_1_1 moves data).
    /// </summary>
    public class DAMultiEntitiesSchema_1_1 : DAMultiEntitiesSchema_1_0
    {
        public DAMultiEntitiesSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        public DAMultiEntitiesSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
