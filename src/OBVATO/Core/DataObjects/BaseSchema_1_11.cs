using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.11 of the "base" schema, after 1.10. Its tables and script come from
    /// DABaseSchema_1_11.
    /// </summary>
    public sealed class BaseSchema_1_11 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_11()
            : base(c_name)
        {
            AddParent("BaseSchema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_11(storage);
        }
    }
}
