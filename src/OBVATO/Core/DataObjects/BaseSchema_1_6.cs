using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.6 of the "base" schema, after 1.5. Its tables and script come from
    /// DABaseSchema_1_6.
    /// </summary>
    public sealed class BaseSchema_1_6 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_6()
            : base(c_name)
        {
            AddParent("BaseSchema_1_5");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_6(storage);
        }
    }
}
