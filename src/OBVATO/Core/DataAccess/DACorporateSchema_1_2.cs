using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.2 of the "corporate" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    internal class DACorporateSchema_1_2 : DACorporateSchema_1_1
    {
        public DACorporateSchema_1_2(DbStorage storage)
            : this(storage, new Version(1, 2))
        {
        }

        public DACorporateSchema_1_2(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
