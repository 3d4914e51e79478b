using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "base" schema, after 1.2. Its tables and script come from
    /// DABaseSchema_1_3.
    /// </summary>
    public sealed class BaseSchema_1_3 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_3()
            : base(c_name)
        {
            AddParent("BaseSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_3(storage);
        }
    }
}
