using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "base" schema, after 1.0. Its tables and script come from
    /// DABaseSchema_1_1.
    /// </summary>
    public sealed class BaseSchema_1_1 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_1()
            : base(c_name)
        {
            AddParent("BaseSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_1(storage);
        }
    }
}
