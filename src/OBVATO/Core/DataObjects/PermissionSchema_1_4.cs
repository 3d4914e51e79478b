using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.4 of the "permission" schema, after 1.3. Its tables and script come from
    /// DAPermissionSchema_1_4.
    /// </summary>
    public sealed class PermissionSchema_1_4 : Schema
    {
        public const string c_name = "permission";

        public PermissionSchema_1_4()
            : base(c_name)
        {
            AddParent("PermissionSchema_1_3");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_4(storage);
        }
    }
}
