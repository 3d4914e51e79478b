using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.5 of the "publishing" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    internal class DAPublishingSchema_1_5 : DAPublishingSchema_1_4
    {
        public DAPublishingSchema_1_5(DbStorage storage)
            : this(new Version(1, 5), storage)
        {
        }

        public DAPublishingSchema_1_5(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
