using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.10 of the "publishing" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    internal class DAPublishingSchema_1_10 : DAPublishingSchema_1_9
    {
        public DAPublishingSchema_1_10(DbStorage storage)
            : this(new Version(1, 10), storage)
        {
        }

        public DAPublishingSchema_1_10(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
