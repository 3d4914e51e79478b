using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.42 of the "permission" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    internal class DAPermissionSchema_1_42 : DAPermissionSchema_1_41
    {
        public DAPermissionSchema_1_42(DbStorage storage)
            : this(storage, new Version(1, 42))
        {
        }

        public DAPermissionSchema_1_42(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
