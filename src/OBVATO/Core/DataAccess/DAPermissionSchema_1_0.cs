using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The first step of the "permission" schema. It registers no table: the later steps only run
    /// data scripts.
    /// </summary>
    public class DAPermissionSchema_1_0 : DASchema
    {
        public DAPermissionSchema_1_0(DbStorage storage)
            : this(storage, new Version(1, 0))
        {
        }

        public DAPermissionSchema_1_0(DbStorage storage, Version version)
            : base(typeof(PermissionEntity), "permission", version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
