using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.8 of the "permission" schema. It registers no table and maps no column of its
    /// own, so it runs no script and only records its version.
    /// </summary>
    public class DAPermissionSchema_1_8 : DAPermissionSchema_1_7
    {
        public DAPermissionSchema_1_8(DbStorage storage)
            : this(storage, new Version(1, 8))
        {
        }

        public DAPermissionSchema_1_8(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
