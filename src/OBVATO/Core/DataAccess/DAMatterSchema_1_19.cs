using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.19 of the "matter" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    public class DAMatterSchema_1_19 : DAMatterSchema_1_18
    {
        public DAMatterSchema_1_19(DbStorage storage)
            : this(storage, new Version(1, 19))
        {
        }

        public DAMatterSchema_1_19(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
