using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.28 of the "event" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    public class DAEventSchema_1_28 : DAEventSchema_1_27
    {
        public DAEventSchema_1_28(DbStorage storage)
            : this(new Version(1, 28), storage)
        {
        }

        public DAEventSchema_1_28(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
