using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "base" schema, after 1.6. Its tables and script come from
    /// DABaseSchema_1_7.
    /// </summary>
    public sealed class BaseSchema_1_7 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_7()
            : base(c_name)
        {
            AddParent("BaseSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_7(storage);
        }
    }
}
