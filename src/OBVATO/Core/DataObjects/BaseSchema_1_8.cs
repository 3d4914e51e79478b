using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.8 of the "base" schema, after 1.7. Its tables and script come from
    /// DABaseSchema_1_8.
    /// </summary>
    public sealed class BaseSchema_1_8 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_8()
            : base(c_name)
        {
            AddParent("BaseSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_8(storage);
        }
    }
}
