using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "permission" schema, after 1.2. Its tables and script come from
    /// DAPermissionSchema_1_3.
    /// </summary>
    public sealed class PermissionSchema_1_3 : Schema
    {
        public const string c_name = "permission";

        public PermissionSchema_1_3()
            : base(c_name)
        {
            AddParent("PermissionSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_3(storage);
        }
    }
}
