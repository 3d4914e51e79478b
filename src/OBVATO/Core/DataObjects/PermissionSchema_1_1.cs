using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "permission" schema, after 1.0. Its tables and script come from
    /// DAPermissionSchema_1_1.
    /// </summary>
    public sealed class PermissionSchema_1_1 : Schema
    {
        public const string c_name = "permission";

        public PermissionSchema_1_1()
            : base(c_name)
        {
            AddParent("PermissionSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_1(storage);
        }
    }
}
