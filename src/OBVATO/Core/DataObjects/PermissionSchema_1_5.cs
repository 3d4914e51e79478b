using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "permission" schema, after 1.4. Its tables and script come from
    /// DAPermissionSchema_1_5.
    /// </summary>
    public sealed class PermissionSchema_1_5 : Schema
    {
        public const string c_name = "permission";

        public PermissionSchema_1_5()
            : base(c_name)
        {
            AddParent("PermissionSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_5(storage);
        }
    }
}
