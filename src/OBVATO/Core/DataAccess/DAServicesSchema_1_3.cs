using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.3 of the "services" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    internal class DAServicesSchema_1_3 : DAServicesSchema_1_2
    {
        public DAServicesSchema_1_3(DbStorage storage)
            : this(new Version(1, 3), storage)
        {
        }

        public DAServicesSchema_1_3(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
